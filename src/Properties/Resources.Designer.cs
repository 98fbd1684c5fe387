using System.Drawing;
using System.Resources;

namespace Caffe_Kasa.Properties
{
    internal class Resources
    {
        private static ResourceManager resourceMan;

        internal static ResourceManager ResourceManager
        {
            get
            {
                if (resourceMan == null)
                    resourceMan = new ResourceManager("Caffe_Kasa.Properties.Resources", typeof(Resources).Assembly);
                return resourceMan;
            }
        }

        internal static Bitmap logos_black => (Bitmap)ResourceManager.GetObject("logos_black");
        internal static Bitmap login => (Bitmap)ResourceManager.GetObject("login");
        internal static Bitmap loginme => (Bitmap)ResourceManager.GetObject("loginme");
    }
}
