using System;
using UnityEngine;
using Xunit;

// The engine stand-in is one static world, so tests run one at a time.
[assembly: CollectionBehavior( DisableTestParallelization = true )]

/// <summary>
/// Base of the tests: each starts from an empty world and builds what a scene would hold.
/// </summary>
public abstract class EngineTest : IDisposable
{
    protected EngineTest()
    {
        Host.Reset();
    }

    public void Dispose()
    {
        Assert.Empty( Host.Exceptions );
        Host.Reset();
    }

    /// <summary>Adds a component to an inactive object, sets its inspector fields (name, value pairs), then wakes it.</summary>
    protected static T Add<T>( GameObject go, params object[] fields ) where T : Component
    {
        bool active = go.activeSelf;
        go.SetActive( false );
        T component = go.AddComponent<T>();
        for( int i = 0; i < fields.Length; i += 2 )
            Host.SetField( component, (string)fields[i], fields[i + 1] );
        go.SetActive( active );
        return component;
    }

    protected static T New<T>( string name, params object[] fields ) where T : Component
    {
        return Add<T>( new GameObject( name ), fields );
    }

    protected static AudioClip Clip( string name, float seconds )
    {
        return AudioClip.Create( name, (int)( seconds * 1000 ), 1, 1000, false );
    }
}
