using System;
using UnityEngine;

/// <summary>
/// Starts the game as the engine would and plays one day's battle as the user: taps where the
/// enemies are, reads the results dialog, goes back to the menu and quits (the game saves then), so
/// the next run goes on from the saved day.
/// Options: --no-taps (the user never shoots), --days N (N battles in a row before quitting).
/// </summary>
public static class Program
{
    public static int Main( string[] args )
    {
        bool taps = Array.IndexOf( args, "--no-taps" ) < 0;
        int days = 1;
        int index = Array.IndexOf( args, "--days" );
        if( index >= 0 && index + 1 < args.Length )
            days = int.Parse( args[index + 1] );

        Example.Boot();
        Example.WaitForMenu();
        Console.WriteLine( "Save folder: {0}", Application.persistentDataPath );
        Console.WriteLine( "Loaded: day {0}, level {1}", GameDataMain.PlayerData.CurrentDayToSurvive, GameDataMain.PlayerData.PlayerLevel );

        for( int i = 0; i < days; i++ )
            Example.PlayDay( taps, Console.Out );

        Host.Quit();
        Console.WriteLine( "Saved: day {0}, level {1}", GameDataMain.PlayerData.CurrentDayToSurvive, GameDataMain.PlayerData.PlayerLevel );
        foreach( Exception e in Host.Exceptions )
            Console.WriteLine( "Script error: {0}", e.Message );
        return Host.Exceptions.Count == 0 ? 0 : 1;
    }
}
