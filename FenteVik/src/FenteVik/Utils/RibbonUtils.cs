/*
 * Maps a security level from 1 to 4 onto the ribbon's screen tip, super tip, display text, icon
 * file name and a recoloured icon bitmap; any other level yields string.Empty or null. The bitmap
 * path runs GetImageForSecurityLevel, then ColourImage, then CombineColour. Each pixel is tinted
 * from white toward a face colour given in HTML notation, by an amount set by its red channel.
 */
using FenteVik.Helper;
using System;
using System.Collections.Concurrent;
using System.Drawing;

namespace FenteVik.Utils
{
    public static class RibbonUtils
    {        

        /// <summary>
        /// Appends the level digit to the localized security-level label; levels outside 1 to 4
        /// return string.Empty.
        /// </summary>
        public static string GetScreenTipForSecurityLevel(int level)
        {
            string screenTip = string.Empty;
            switch (level)
            {
                case 1:
                    screenTip = SOLRIVIKStrings.Ribbon_SecurityLevel + " 1";
                    break;
                case 2:
                    screenTip = SOLRIVIKStrings.Ribbon_SecurityLevel + " 2";                    
                    break;
                case 3:
                    screenTip = SOLRIVIKStrings.Ribbon_SecurityLevel + " 3";
                    break;
                case 4:
                    screenTip = SOLRIVIKStrings.Ribbon_SecurityLevel + " 4";
                    break;
                default:
                    break;
            }
            return screenTip;
        }

        public static string GetSuperTipForSecurityLevel(int level)
        {
            string superTip = string.Empty;
            switch (level)
            {
                case 1:
                    superTip = SOLRIVIKStrings.Ribbon_SecurityLevel1Description;
                    break;
                case 2:
                    superTip = SOLRIVIKStrings.Ribbon_SecurityLevel2Description;
                    break;
                case 3:
                    superTip = SOLRIVIKStrings.Ribbon_SecurityLevel3Description;
                    break;
                case 4:
                    superTip = SOLRIVIKStrings.Ribbon_SecurityLevel4Description;
                    break;
                default:
                    break;
            }
            return superTip;
        }

        public static string GetDisplayTextForSecurityLevel(int level)
        {

            string displayText = string.Empty;
            switch (level)
            {
                case 1:
                    displayText = SOLRIVIKStrings.Ribbon_SecurityLevel1DisplayText;
                    break;
                case 2:
                    displayText = SOLRIVIKStrings.Ribbon_SecurityLevel2DisplayText;
                    break;
                case 3:
                    displayText = SOLRIVIKStrings.Ribbon_SecurityLevel3DisplayText;
                    break;
                case 4:
                    displayText = SOLRIVIKStrings.Ribbon_SecurityLevel4DisplayText;
                    break;
                default:
                    break;
            }
            return displayText;
        }

        /// <summary>
        /// Returns a bare resource file name rather than a full path; unknown levels return
        /// string.Empty.
        /// </summary>
        public static string GetImagePathForSecurityLevel(int level)
        {
            string displayImage = string.Empty;
            switch (level)
            {
                case 1:
                    displayImage = "Outlook-Icons-LEVEL116.png";
                    break;
                case 2:
                    displayImage = "Outlook-Icons-LEVEL216.png";
                    break;
                case 3:
                    displayImage = "Outlook-Icons-LEVEL316.png";
                    break;
                case 4:
                    displayImage = "Outlook-Icons-LEVEL416.png";
                    break;
                default:
                    break;
            }
            return displayImage;
        }

        /// <summary>
        /// Returns null for levels outside 1 to 4. buttonColourHex must be a string
        /// ColorTranslator.FromHtml accepts, such as "#0078D7".
        /// </summary>
        public static Bitmap GetImageForSecurityLevel(int level, string buttonColourHex)
        {            
            Bitmap source = null;
            switch (level)
            {
                case 1:
                    //colour our png icons
                    source = ColourImage(FenteVik.Properties.Resources.Outlook_Icons_LEVEL116, buttonColourHex);
                    break;
                case 2:
                    //colour our png icons
                    source = ColourImage(FenteVik.Properties.Resources.Outlook_Icons_LEVEL216, buttonColourHex);
                    break;
                case 3:
                    //colour our png icons
                    source = ColourImage(FenteVik.Properties.Resources.Outlook_Icons_LEVEL316, buttonColourHex);
                    break;
                case 4:
                    //colour our png icons
                    source = ColourImage(FenteVik.Properties.Resources.Outlook_Icons_LEVEL416, buttonColourHex);
                    break;
                default:
                    break;
            }
            return source;
        }

        /// <summary>
        /// Changes sourceImg in place and returns the same object. Each pixel's darkness (255 minus
        /// red) sets how much face colour replaces white, and the pixel's alpha is kept: red 0
        /// gives pure face colour, and red 255 gives white.
        /// </summary>
        public static Bitmap ColourImage(Bitmap sourceImg, string faceColorHex)
        {            
            // Parsed before the null check, so an invalid colour string throws even when sourceImg
            // is null.
            Color faceColour = ColorTranslator.FromHtml(faceColorHex);
            
            if (sourceImg != null)
            {
                // Loop through the images pixels to reset color.  
                for (int x = 0; x < sourceImg.Width; x++)
                {
                    for (int y = 0; y < sourceImg.Height; y++)
                    {
                        Color pixelColor = sourceImg.GetPixel(x, y);
                        // For example, red 51 gives (255 - 51) / 255 = 0.8, so the pixel becomes
                        // 80% face colour and 20% white at its original alpha.
                        Color newColour = CombineColour(faceColour, Color.White, pixelColor.A, (255 - pixelColor.R) / 255f);
                        sourceImg.SetPixel(x, y, newColour);
                    }
                }
            }
            return sourceImg;
        }

        /// <summary>
        /// Only color2's alpha is replaced; the RGB blend itself ignores the alpha of both colours.
        /// </summary>
        private static Color CombineColour(Color color1, Color color2, byte alpha, float percent)
        {
            // replace alpha with color levels
            color2 = Color.FromArgb(alpha, color2.R, color2.G, color2.B);
            //just use percentage - no alpha levels
            return CombineColour(color1, color2, percent);
        }
        /// <summary>
        /// Combines two color with a given percentage.
        /// </summary>
        /// <param name="color1"></param>
        /// <param name="color2"></param>
        /// <param name="percent"></param>
        /// <returns></returns>
        private static Color CombineColour(Color color1, Color color2, float percent)
        {
            // After clamping, each channel is floor(c2 * (1 - p)) + floor(c1 * p). That sum never
            // exceeds 255, so the byte casts cannot wrap. For example, face colour (0, 120, 215)
            // over white at 0.5 gives R 127 + 0 = 127, G 127 + 60 = 187 and B 127 + 107 = 234,
            // with alpha taken from color2.
            if (percent > 1)
                percent = 1f;
            if (percent <= 0)
                percent = 0f;
                        
            //The operation: color1 * percent + color2 * (100-percent) / 100
            return Color.FromArgb(color2.A, (byte)
                (Math.Floor(color2.R * (1 - percent)) + Math.Floor(color1.R * percent)),
                (byte)(Math.Floor(color2.G * (1 - percent)) + Math.Floor(color1.G * percent)),
                (byte)(Math.Floor(color2.B * (1 - percent)) + Math.Floor(color1.B * percent))
            );
        }
    }
}
