// Stands in for the device assembly Microsoft.WindowsCE.Forms (SystemSettings.ScreenOrientation and
// the ScreenOrientation enum). A desktop screen is not rotated by a program, so the orientation is
// held here: it starts at Angle0 and reads back whatever was last set.
namespace Microsoft.WindowsCE.Forms
{
    public enum ScreenOrientation
    {
        Angle0 = 0,
        Angle90 = 90,
        Angle180 = 180,
        Angle270 = 270
    }

    public static class SystemSettings
    {
        private static ScreenOrientation _orientation = ScreenOrientation.Angle0;

        public static ScreenOrientation ScreenOrientation
        {
            get { return _orientation; }
            set { _orientation = value; }
        }
    }
}
