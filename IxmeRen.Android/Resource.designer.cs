#pragma warning disable 1591

namespace IxmeRen.Android
{
    public partial class Resource
    {
        public partial class Id
        {
            public const int webview = 0x7f080000;
            static Id()
            {
                global::Android.Runtime.ResourceIdManager.UpdateIdValues();
            }
            private Id()
            {
            }
        }
        public partial class Layout
        {
            public const int activity_main = 0x7f0b0000;
            static Layout()
            {
                global::Android.Runtime.ResourceIdManager.UpdateIdValues();
            }
            private Layout()
            {
            }
        }
        public partial class Mipmap
        {
            public const int tficon_round = 0x7f0d0000;
            static Mipmap()
            {
                global::Android.Runtime.ResourceIdManager.UpdateIdValues();
            }
            private Mipmap()
            {
            }
        }
        public partial class Style
        {
            static Style()
            {
                global::Android.Runtime.ResourceIdManager.UpdateIdValues();
            }
            private Style()
            {
            }
        }
    }
}
#pragma warning restore 1591
