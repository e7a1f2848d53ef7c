// Stand-in for Smilegate's StoveVRSDK: no Stove VR client runs here, so its overlay never opens; holds the app name and the overlay callbacks it is given.
using System;

public class StoveVRSDK
{
    public static readonly StoveVRSDK instance = new StoveVRSDK();

    public bool Ready { get; private set; }
    public string AppName { get; private set; }
    public string AppId { get; private set; }
    public Action OverlayBeforeShow { get; private set; }
    public Action OverlayAfterHide { get; private set; }

    public void GetReady() => Ready = true;
    public void SetAppName(string appName, string appId) { AppName = appName; AppId = appId; }
    public void SetOverlayCallBack(Action beforeShow, Action afterHide) { OverlayBeforeShow = beforeShow; OverlayAfterHide = afterHide; }
}
