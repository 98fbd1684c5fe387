/*
 * Supplies fixed replacement captions for the OK, Yes, No and Cancel keys to Syncfusion Windows
 * Forms controls.
 */
using System.Globalization;
using Syncfusion.Windows.Forms;

class localizer : ILocalizationProvider
{
    public string GetLocalizedString(CultureInfo culture, string name, object ctrl)
    {
        switch (name)
        {
            case "OK":
                return "U redu";
            case "Yes":
                return "Da";
            case "No":
                return "NE!";
            case "Cancel":
                return "Odustani";
            // Culture and control are ignored, and any other key yields an empty string.
            default:
                return string.Empty;
        }
    }
}
