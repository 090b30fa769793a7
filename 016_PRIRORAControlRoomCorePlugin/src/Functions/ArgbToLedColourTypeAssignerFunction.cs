using System;
using System.Collections.Generic;
using System.Linq;
using PRIRORA.AssignerGroups;
using PRIRORA.AssignerLib;
using PRIRORA.NetworkTypes;

namespace PRIRORA.ControlRoomCore.Plugin.Functions
{
    /// <summary>
    /// This Function converts an argb colour to a LedColourType
    /// for use in a LedArrayMapWidget.
    /// </summary>
    public class ArgbToLedColourTypeAssignerFunction : ReadonlyEnumAssignerFunction<LedColourType>
    {
        /// <summary>
        /// Reference colours for each LED type, compared by direction only, so just the channel
        /// ratios matter and not the brightness.
        /// </summary>
        private static readonly Dictionary<LedColourType, (int red, int green, int blue)> s_ledColourTypeToCentredRGB = 
            new Dictionary<LedColourType, (int red, int green, int blue)>
            {
                {LedColourType.White, (255, 255, 255)},
                {LedColourType.Red, (240, 40, 40)}, // rgba(0xF0, 0x28, 0x28, 0xFF)
                {LedColourType.Green, (70, 240, 70)}, // rgba(0x46, 0xF0, 0x46, 0xFF)
                {LedColourType.Blue, (90, 90, 240)}, // rgba(0x5a, 0x5a, 0xF0, 0xFF)
                {LedColourType.Cyan, (0, 255, 255)}, // rgba(0x00, 0xFF, 0xFF, 0xFF)
                {LedColourType.Magenta, (255, 0, 160)}, // rgba(0xFF, 0x00, 0xA0, 0xFF)
                {LedColourType.Yellow, (255, 255, 80)}, // rgba(0xFF, 0xFF, 0x50, 0xFF)
                {LedColourType.Orange, (255, 125, 0)}, // rgba(0xFF, 0x7d, 0x00, 0xFF)
                {LedColourType.Purple, (180, 80, 240)}, // rgba(0xb4, 0x50, 0xf0, 0xFF)
                {LedColourType.BrightGreen, (100, 255, 100)}, // rgba(0x64, 0xff, 0x64, 0xFF)
                {LedColourType.Pink, (255, 80, 255)}, // rgba(0xff, 0x50, 0xff, 0xFF)
                {LedColourType.SkyBlue, (160, 200, 255)}, // rgba(0xa0, 0xc8, 0xff, 0xFF)
                {LedColourType.Black, (0,0,0)},
                {LedColourType.Unused, (0, 0, 0)}
            };
        public ControlId ArgbColourControlId { get; }
        
        public ArgbToLedColourTypeAssignerFunction(FunctionId argbColourFunctionId, FunctionId ledColourTypeFunctionId) 
            : base(ledColourTypeFunctionId.Name, ledColourTypeFunctionId.Regularity, ledColourTypeFunctionId.Regular, ledColourTypeFunctionId.Index, LedColourType.Unused)
        {
            DisplayIfValidEventAssignerControl argbColourAssignerControl = new DisplayIfValidEventAssignerControl(
                $"{argbColourFunctionId}.ToLedColourTypeAdapterControl",argbColourFunctionId.Regularity, argbColourFunctionId.Regular, argbColourFunctionId.Index);
            // Exposed so callers can find the adapter control that feeds this function.
            ArgbColourControlId = argbColourAssignerControl.Id;
            argbColourAssignerControl.DisplayIfValidChanged += RgbColourValueChanged;
            Assigner.TheAssigner.AssignById(argbColourAssignerControl.Id, argbColourFunctionId);
        }

        /// <summary>
        /// A null value means no valid colour and maps to Unused; values that are not
        /// IntValueEventArgs are ignored and leave the last output in place.
        /// </summary>
        private void RgbColourValueChanged(object sender, ValueEventArgs e)
        {
            if (e == null)
            {
                SendToDisplays(EnumValueEventArgs<LedColourType>.GetEnumValueEventArgs(LedColourType.Unused));
            }
            else if (e is IntValueEventArgs argbUintValueDispFieldEventArgs)
            {
                // Only the low 24 bits are read as red, green and blue, so the alpha byte has no
                // effect.
                double red = argbUintValueDispFieldEventArgs.IntValue >> 16 & 0xFF;
                double green = argbUintValueDispFieldEventArgs.IntValue >> 8 & 0xFF;
                double blue = argbUintValueDispFieldEventArgs.IntValue & 0xFF;

                double rgbMagnitude = CalculateMagnitude(red, green, blue);
                // Dim inputs below a magnitude of 50 count as Black. For example, (20, 20, 20) has
                // magnitude of about 34.6 and shows Black.
                if (rgbMagnitude < 50)
                {
                    SendToDisplays(EnumValueEventArgs<LedColourType>.GetEnumValueEventArgs(LedColourType.Black));
                    return;
                }
                
                // Normalise the RGB values.
                red /= rgbMagnitude;
                green /= rgbMagnitude;
                blue /= rgbMagnitude;

                // Find the closest matching LedColourType to the input RGB value.
                //
                // Take the dot product of rgb value with each of the centred LedColourType values.
                // Then calculate the inverse cosine of those dot products.
                // This will give a scalar difference between the two values where 0 equals no difference.
                double ledColourTypeDelta = double.NaN;
                LedColourType closestColourType = LedColourType.Unused;
                foreach (LedColourType ledColourType in Enum.GetValues(typeof(LedColourType)).Cast<LedColourType>())
                {
                    // Black and Unused are never matched by angle because their zero vectors have
                    // no direction; Black comes only from the dimness check above.
                    if (ledColourType == LedColourType.Unused || ledColourType == LedColourType.Black)
                    {
                        continue;
                    }

                    (int red, int green, int blue) tmpColourTypeRGB = s_ledColourTypeToCentredRGB[ledColourType];
                    double red2 = tmpColourTypeRGB.red;
                    double green2 =tmpColourTypeRGB.green;
                    double blue2 = tmpColourTypeRGB.blue;
                    
                    double rgbMagnitude2 = CalculateMagnitude(red2, green2, blue2);
                    // The zero check keeps a zero reference vector from dividing by zero.
                    if (rgbMagnitude2 != 0)
                    {
                        red2 /= rgbMagnitude2;
                        green2 /= rgbMagnitude2;
                        blue2 /= rgbMagnitude2;
                    }
                    
                    // This is the angle between two unit vectors. Pure red (1,0,0) against the Red
                    // entry (240,40,40), normalised to about (0.973,0.162,0.162), gives
                    // acos(0.973), which is roughly 0.23 rad.
                    double delta = Math.Acos(Math.Max(-1.0, Math.Min(1.0, red * red2 + green * green2 + blue * blue2)));

                    // We want to weigh the error more for white as otherwise it is hard to get the linear interpolation.
                    if (ledColourType == LedColourType.White)
                    {
                        double weighting = 12.0;
                        // Grey input such as (200,200,200) lies exactly on the White direction,
                        // gives a delta of 0, and still picks White even after weighting.
                        delta *= weighting;
                    }

                    // The NaN seed makes the first candidate win. Ties keep the earlier enum value
                    // because the comparison is strict.
                    if (double.IsNaN(ledColourTypeDelta) || delta < ledColourTypeDelta)
                    {
                        ledColourTypeDelta = delta;
                        closestColourType = ledColourType;
                    }
                }

                SendToDisplays(EnumValueEventArgs<LedColourType>.GetEnumValueEventArgs(closestColourType));
            }
        }

        /// <summary>
        /// This is the Euclidean length of the colour vector; the order of the terms does not
        /// change the result.
        /// </summary>
        private double CalculateMagnitude(double red, double green, double blue) => Math.Sqrt(Math.Pow(red, 2) + Math.Pow(blue, 2) + Math.Pow(green, 2));
    }
}
