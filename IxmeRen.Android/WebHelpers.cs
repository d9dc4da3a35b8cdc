/*
 * Connects MainActivity to its WebView. A failed load makes the activity switch to its static
 * page. A page's file input launches either a camera capture or a content picker for a result.
 * Page script can save a base64 image through an exported bridge method. The chooser callback is
 * parked on the activity's mUploadMessage field and the camera's target file on MyGlobals, so both
 * outlive the call that opened the picker.
 */
using System;
using Android.Content;
using Android.Provider;
using Android.Webkit;
using Java.Interop;

namespace IxmeRen.Android
{
    public static class MyGlobals
    {
        public static Java.IO.File File;
        public static bool AppIsInForegroundMode;
        public static bool AppLoaded;
        public static MainActivity MainActivtityInstance;
    }

    public class MyWebViewClient : WebViewClient
    {
        private readonly MainActivity _mainActivity;

        public MyWebViewClient(MainActivity mainActivity)
        {
            _mainActivity = mainActivity;
        }

        public override void OnReceivedError(WebView view, ClientError errorCode, string description, string failingUrl)
        {
            _mainActivity.ChangeStaticPage();
        }
    }

    public class MyWebChromeClient : WebChromeClient
    {
        private readonly MainActivity _mainActivity;

        public MyWebChromeClient(MainActivity mainActivity)
        {
            _mainActivity = mainActivity;
        }

        public override bool OnShowFileChooser(WebView webView, IValueCallback filePathCallback, FileChooserParams fileChooserParams)
        {
            // An earlier callback that is still waiting is answered with null, meaning no files,
            // before it is replaced, so the page is not left waiting on it.
            _mainActivity.mUploadMessage?.OnReceiveValue(null);
            _mainActivity.mUploadMessage = filePathCallback;
            if (fileChooserParams.IsCaptureEnabled)
            {
                // The tick count gives each capture its own file name.
                MyGlobals.File = new Java.IO.File(FileHelper.GetLocalFilePath("IMG_" + DateTime.Now.Ticks + ".jpg"));
                var intent = new Intent(MediaStore.ActionImageCapture);
                // The camera app writes the photo into this file instead of returning it in the
                // result.
                intent.PutExtra(MediaStore.ExtraOutput, global::Android.Net.Uri.FromFile(MyGlobals.File));
                _mainActivity.StartActivityForResult(intent, _mainActivity.REQUESTCAMERA_RESULTCODE);
            }
            else
            {
                var intent = new Intent(Intent.ActionGetContent);
                intent.AddCategory(Intent.CategoryOpenable);
                intent.SetType("*/*");
                _mainActivity.StartActivityForResult(intent, _mainActivity.FILECHOOSER_RESULTCODE);
            }
            // True tells WebView that the app has taken the callback and will answer it.
            return true;
        }
    }

    public class MyJSInterface : Java.Lang.Object
    {
        private readonly MainActivity _mainActivity;

        public MyJSInterface(MainActivity mainActivity)
        {
            _mainActivity = mainActivity;
        }

        [JavascriptInterface]
        [Export("SaveQRCode")]
        public void SaveQRCode(string base64)
        {
            // Bad base64 throws FormatException before anything is written.
            FileHelper.SaveFile("QRCode.png", Convert.FromBase64String(base64));
        }
    }
}
