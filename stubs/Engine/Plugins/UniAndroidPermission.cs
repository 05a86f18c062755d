// Stand-in for the UniAndroidPermission plug-in: the device's runtime permissions (the user allows every request).
using System;
using System.Collections.Generic;

public enum AndroidPermission { CAMERA }

public static class UniAndroidPermission
{
    // The permissions the device has granted; the camera is granted, as on a phone that allowed it before.
    public static readonly HashSet<AndroidPermission> Granted = new HashSet<AndroidPermission> { AndroidPermission.CAMERA };

    public static bool Has(AndroidPermission permission)
    {
        return Granted.Contains(permission);
    }

    // The request dialog: the user allows, so the permission is granted and onAllow runs.
    public static void Ask(AndroidPermission permission, Action onAllow, Action onDeny, Action onDenyAndNeverAskAgain)
    {
        Granted.Add(permission);
        onAllow?.Invoke();
    }
}
