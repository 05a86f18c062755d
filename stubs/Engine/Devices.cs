// Stand-in for the phone's camera and photo gallery: each is an image file a setting names.
using System;

public static class Devices
{
    // What both cameras see (WebCamTexture's frame); a blank frame when unset or missing.
    public static string CameraImage { get; set; } = Environment.GetEnvironmentVariable("WELRIDOR_CAMERA_IMAGE");

    // The photo the gallery picker hands back; unset or missing means the user cancelled.
    public static string GalleryImage { get; set; } = Environment.GetEnvironmentVariable("WELRIDOR_GALLERY_IMAGE");
}
