/*
 * Renders a camera into an off-screen texture, copies the pixels into a CPU-readable texture and
 * encodes them as PNG bytes. SaveScreenToFile writes those bytes to disk and reports failure as
 * false after logging, rather than throwing.
 */
using System;
using System.IO;
using UnityEngine;

namespace UnityVKPluginNS.Test
{
    public static class ScreenshotMaker
    {
        public static bool SaveScreenToFile(Camera screenshotCamera, string filePath)
        {
            bool success = true;

            try
            {
                byte[] screenBytes = ScreenCapture(screenshotCamera);

                File.WriteAllBytes(filePath, screenBytes);
            }
            catch (Exception ex)
            {
                Debug.LogException(ex);

                success = false;
            }

            return success;
        }

        public static byte[] ScreenCapture(Camera screenshotCamera)
        {
            int width = Mathf.RoundToInt(screenshotCamera.pixelWidth);
            int height = Mathf.RoundToInt(screenshotCamera.pixelHeight);

            // A 24-bit depth buffer lets the off-screen render depth-test like the camera's normal
            // view.
            RenderTexture camTexture2D = new RenderTexture(width, height, 24);
            screenshotCamera.targetTexture = camTexture2D;
            screenshotCamera.Render();

            // ReadPixels copies from whichever render texture is active, so this must be set
            // before the copy and cleared afterwards.
            RenderTexture.active = camTexture2D;

            Texture2D tempTexture2D = new Texture2D(width, height, TextureFormat.ARGB32, false);
            tempTexture2D.ReadPixels(new Rect(0, 0, width, height), 0, 0);

            RenderTexture.active = null;
            // Detaching the camera first returns it to normal rendering. Only then is the
            // temporary render texture destroyed.
            screenshotCamera.targetTexture = null;
            UnityEngine.Object.Destroy(camTexture2D);

            byte[] bytes = tempTexture2D.EncodeToPNG();

            UnityEngine.Object.Destroy(tempTexture2D);

            return bytes;
        }
    }
}
