/*
 * Configures the Telerik Windows8 theme for the whole process, then merges XAML resource
 * dictionaries from the DrariBex.ResourceDictionary assembly into an application's resources.
 * SetTheme and SetSkyDriveTheme share the same steps: set the static application theme, give every
 * palette font the same family and a size of 12, set palette colors, then, only when an
 * application is passed, add the dictionaries. The theme and palette are static, so they change
 * even when no application is passed, and later calls overwrite them.
 */
using System;
using System.Windows;
using System.Windows.Media;
using Telerik.Windows.Controls;


namespace DrariBex.ResourceDictionary
{
    public class ThemeSetting
    {
        /// <summary>
        /// Uses the dictionaries at the component root and adds the button style dictionary; it
        /// does not set AccentColor, so the palette keeps whatever accent it already has.
        /// </summary>
        public static void SetTheme(System.Windows.Application app)
        {
            StyleManager.ApplicationTheme = new Windows8Theme();
            // All three font variants get one family, so light and strong text differ from normal
            // text only by what the styles set.
            Windows8Palette.Palette.FontFamily = new FontFamily("Microsoft YaHei");
            Windows8Palette.Palette.FontFamilyLight = new FontFamily("Microsoft YaHei");
            Windows8Palette.Palette.FontFamilyStrong = new FontFamily("Microsoft YaHei");
            // All seven size tiers are set to 12, so text of every tier renders at the same size.
            Windows8Palette.Palette.FontSize = 12;
            Windows8Palette.Palette.FontSizeL = 12;
            Windows8Palette.Palette.FontSizeS = 12;
            Windows8Palette.Palette.FontSizeXL = 12;
            Windows8Palette.Palette.FontSizeXS = 12;
            Windows8Palette.Palette.FontSizeXXL = 12;
            Windows8Palette.Palette.FontSizeXXXL = 12;

            // ColorConverter reads the string as #AARRGGBB, with the first byte as alpha, and
            // returns an object, hence the cast to Color.
            Color winColor = (Color)ColorConverter.ConvertFromString("#77C1DAFF");

            Windows8Palette.Palette.BasicColor = winColor;
            // A null app skips only the dictionaries; the theme and palette above are already
            // applied.
            if (app != null)
            {
                System.Windows.ResourceDictionary resSys = new System.Windows.ResourceDictionary();
                resSys.Source =
                     new Uri("DrariBex.ResourceDictionary;component/System.Windows.xaml",
                             UriKind.Relative);
                // WPF looks up merged dictionaries from the last added to the first, so for a
                // duplicate key a later dictionary wins; each call appends new dictionaries and
                // removes none, so repeated calls stack copies.
                app.Resources.MergedDictionaries.Add(resSys);

                System.Windows.ResourceDictionary res = new System.Windows.ResourceDictionary();
                res.Source =
                     new Uri("DrariBex.ResourceDictionary;component/Telerik.Windows.Controls.xaml", 
                             UriKind.Relative);
                app.Resources.MergedDictionaries.Add(res);

                System.Windows.ResourceDictionary res1 = new System.Windows.ResourceDictionary();
                res1.Source =
                     new Uri("DrariBex.ResourceDictionary;component/Telerik.Windows.Controls.Navigation.xaml",
                             UriKind.Relative);
                app.Resources.MergedDictionaries.Add(res1);

                System.Windows.ResourceDictionary res2 = new System.Windows.ResourceDictionary();
                res2.Source =
                     new Uri("DrariBex.ResourceDictionary;component/Telerik.Windows.Controls.Input.xaml",
                             UriKind.Relative);
                app.Resources.MergedDictionaries.Add(res2);

                System.Windows.ResourceDictionary resBtn = new System.Windows.ResourceDictionary();
                resBtn.Source =
                     new Uri("DrariBex.ResourceDictionary;component/DrariBexButtonStyleDictionary.xaml",
                             UriKind.Relative);
                // Added last, so its keys override matching keys in the dictionaries added before
                // it.
                app.Resources.MergedDictionaries.Add(resBtn);
            }
        }


        /// <summary>
        /// Same steps as SetTheme, with a different basic color, an accent color, and dictionaries
        /// taken from the Windows8Theme folder; no button style dictionary is merged.
        /// </summary>
        public static void SetSkyDriveTheme(System.Windows.Application app) {
            StyleManager.ApplicationTheme = new Windows8Theme();
            Windows8Palette.Palette.FontFamily = new FontFamily("Microsoft YaHei");
            Windows8Palette.Palette.FontFamilyLight = new FontFamily("Microsoft YaHei");
            Windows8Palette.Palette.FontFamilyStrong = new FontFamily("Microsoft YaHei");
            Windows8Palette.Palette.FontSize = 12;
            Windows8Palette.Palette.FontSizeL = 12;
            Windows8Palette.Palette.FontSizeS = 12;
            Windows8Palette.Palette.FontSizeXL = 12;
            Windows8Palette.Palette.FontSizeXS = 12;
            Windows8Palette.Palette.FontSizeXXL = 12;
            Windows8Palette.Palette.FontSizeXXXL = 12;

            Color winColor = (Color)ColorConverter.ConvertFromString("#563399FF");
            Windows8Palette.Palette.BasicColor = winColor;

            // Only this method sets AccentColor, so after it runs, a later SetTheme call leaves
            // this accent in place.
            Color accentColor = (Color)ColorConverter.ConvertFromString("#78028CFF");
            Windows8Palette.Palette.AccentColor = accentColor;
            if (app != null)
            {
                System.Windows.ResourceDictionary resSys = new System.Windows.ResourceDictionary();
                resSys.Source =
                     new Uri("DrariBex.ResourceDictionary;component/Windows8Theme/System.Windows.xaml",
                             UriKind.Relative);
                app.Resources.MergedDictionaries.Add(resSys);

                System.Windows.ResourceDictionary res = new System.Windows.ResourceDictionary();
                res.Source =
                     new Uri("DrariBex.ResourceDictionary;component/Windows8Theme/Telerik.Windows.Controls.xaml",
                             UriKind.Relative);
                app.Resources.MergedDictionaries.Add(res);

                System.Windows.ResourceDictionary res1 = new System.Windows.ResourceDictionary();
                res1.Source =
                     new Uri("DrariBex.ResourceDictionary;component/Windows8Theme/Telerik.Windows.Controls.Navigation.xaml",
                             UriKind.Relative);
                app.Resources.MergedDictionaries.Add(res1);

                System.Windows.ResourceDictionary res2 = new System.Windows.ResourceDictionary();
                res2.Source =
                     new Uri("DrariBex.ResourceDictionary;component/Windows8Theme/Telerik.Windows.Controls.Input.xaml",
                             UriKind.Relative);
                app.Resources.MergedDictionaries.Add(res2);
            }

        }

        public static void SetWindowTheme(System.Windows.Window win) { 
        }
    }
}
