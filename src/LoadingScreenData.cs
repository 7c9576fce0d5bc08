/*
 * Plain container for a loading request: which scenes to unload, load and show, which resource
 * paths to load, and how the loading screen finishes and is dismissed.
 */
using UnityEngine;
using UnityEngine.Events;

public class LoadingScreenData 
{
    public UnityEvent OnStartedLoading { get; set; }
    public UnityEvent OnFinishedLoading { get; set; }
    /// <summary>
    /// LoadingScreen skips a step whose array is null.
    /// </summary>
    public string[] ScenesToLoad { get; set; } = null;
    public string[] ScenesToUnload { get; set; } = null;
    public string[] ScenesToShow { get; set; } = null;
    public string MainActiveScene { get; set; } = null;
    public bool UnloadAllScenes { get; set; } = false;
    public bool WaitForUserInput { get; set; } = false;
    public bool ManualDismiss { get; set; } = false;
    public string[] ResourcesToLoad { get; set; } = null;
    public bool KeepResources { get; set; } = false;
}
