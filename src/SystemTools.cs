/*
 * Static helpers that turn numbers into display text and convert colors and level-scaled values.
 * ToUnitString scales large amounts by powers of ten thousand, adds Chinese unit suffixes, and
 * passes the scaled value to Show4Number, which cuts it to five characters. The time helpers split
 * a second count into hours, minutes and seconds. The color helpers convert between hex text and
 * Unity colors.
 */
using System;
using UnityEngine;

public class SystemTools
{
    public static string ToUnitString(float readyToString)
    {
        // Each band spans four powers of ten, so dividing brings the value between 1 and 10000.
        // For example, 123456 becomes 12.346 after rounding to three places and shows as 12.34万,
        // because Show4Number truncates rather than rounds.
        if (readyToString >= 10000 && readyToString < 100000000)
        {
            return Show4Number(Math.Round((double)(readyToString / 10000), 3)) + "万";
        }
        else if (readyToString >= 100000000 && readyToString < 1000000000000)
        {
            return Show4Number(Math.Round((double)(readyToString / 100000000), 3)) + "亿";
        }
        else if (readyToString >= 1000000000000 && readyToString < 10000000000000000)
        {
            return Show4Number(Math.Round((double)(readyToString / 1000000000000), 3)) + "兆";
        }
        else if (readyToString >= 10000000000000000 && readyToString < 1e+20f)
        {
            return Show4Number(Math.Round((double)(readyToString / 10000000000000000), 3)) + "万兆";
        }
        else if (readyToString >= 1e+20f && readyToString <= 1e+24f)
        {
            return Show4Number(Math.Round((double)(readyToString / 1e+20f), 3)) + "亿兆";
        }
        else if (readyToString >= 1e+24f && readyToString <= 1e+28f)
        {
            return Show4Number(Math.Round((double)(readyToString / 1e+24f), 3)) + "兆兆";
        }
        else if (readyToString >= 1e+28f && readyToString <= 1e+32f)
        {
            return Show4Number(Math.Round((double)(readyToString / 1e+28f), 3)) + "万兆兆";
        }
        else if (readyToString == 0)
        {
            // Zero falls through every band and is written as 0.00 instead of going through
            // Show4Number.
            return "0.00";
        }
        // Values below 10000 get no unit: 1234.567 rounds to 1234.57 and shows as 1234.
        return Show4Number(Math.Round(readyToString, 2));
    }

    private static string Show4Number(double number)
    {
        if (number >= 1000)
        {
            // From 1000 up, the fraction is dropped and the whole integer is shown, so the text
            // can be longer than five characters.
            return Math.Floor(number).ToString();
        }
        else if (number >= 100 && number < 1000)
        {
            number = Math.Round(number, 2);
            // The tiny addition makes ToString produce enough digits for Substring(0, 5). Without
            // it, 10 would print as 10 and Substring would throw.
            number += 0.000000001f;
            return number.ToString().Substring(0, 5);
        }
        else if (number >= 10 && number < 100)
        {
            number = Math.Round(number, 3);
            number += 0.000000001f;
            return number.ToString().Substring(0, 5);
        }
        else
        {
            // Below 10 the value is not rounded first, so 5.6789 shows as 5.678. The larger addend
            // keeps short values long enough: 5 shows as 5.000.
            number += 0.0000001f;
            return number.ToString().Substring(0, 5);
        }
    }

    /// <summary>
    /// Same scheme as Show4Number, cut to four characters.
    /// </summary>
    private static string Show3Number(double number)
    {
        if (number >= 100)
        {
            return Math.Floor(number).ToString();
        }
        else if (number >= 10 && number < 100)
        {
            number = Math.Round(number, 2);
            number += 0.000000001f;
            return number.ToString().Substring(0, 4);
        }
        else
        {
            number += 0.0000001f;
            return number.ToString().Substring(0, 4);
        }
    }

    /// <summary>
    /// 1:1:2
    /// </summary>
    /// <param name="totalSecond"></param>
    /// <returns></returns>
    public static string TimeString(int totalSecond)
    {
        int hour, mimute, second;

        // 3725 seconds gives hour 1, minute 2 and second 5, shown as 1:02:05. Only the hour is not
        // zero-padded.
        hour = totalSecond / (3600);
        mimute = (totalSecond - hour * 60 * 60) / 60;
        second = totalSecond - hour * 60 * 60 - mimute * 60;


        string minuteString = mimute < 10 ? "0" + mimute.ToString() : mimute.ToString();
        string secondString = second < 10 ? "0" + second.ToString() : second.ToString();


        return string.Format("{0}:{1}:{2}", hour.ToString(), minuteString, secondString);
    }

    /// <summary>
    /// 01:31
    /// </summary>
    /// <param name="totalSecond"></param>
    /// <returns></returns>
    public static string TimeStringNoHour(int totalSecond)
    {
        int mimute, second;

        // Minutes are not capped at 59, so 3725 seconds shows as 62:05.
        mimute = totalSecond / 60;
        second = totalSecond % 60;


        string minuteString = mimute < 10 ? "0" + mimute.ToString() : mimute.ToString();
        string secondString = second < 10 ? "0" + second.ToString() : second.ToString();


        return string.Format("{0}:{1}", minuteString, secondString);
    }

    /// <summary>
    /// in format of translations
    /// </summary>
    /// <param name="totalSecond"></param>
    /// <returns></returns>
    public static string TimeStringChinese(int totalSecond)
    {
        int hour, mimute, second;

        hour = totalSecond / (3600);
        mimute = (totalSecond - hour * 60 * 60) / 60;
        second = totalSecond - hour * 60 * 60 - mimute * 60;

        string result = string.Empty;

        // Zero parts are skipped, so 3605 seconds yields only the hour and second pieces, and 0
        // seconds yields an empty string.
        if (hour > 0)
        {
            result += HLocalizationManager.Localize("time_hour", hour);
        }

        if (mimute > 0)
        {
            result += HLocalizationManager.Localize("time_minute", mimute);
        }

        if (second > 0)
        {
            result += HLocalizationManager.Localize("time_second", second);
        }

        return result;
    }

    //16进制字符串转颜色
    public static Color HexToColor(string hex)
    {
        // Expects six or eight hex digits with no leading #. FF8000 gives (255, 128, 0) with alpha
        // 255; alpha is read only when the length is exactly 8.
        byte r = byte.Parse(hex.Substring(0, 2), System.Globalization.NumberStyles.HexNumber);
        byte g = byte.Parse(hex.Substring(2, 2), System.Globalization.NumberStyles.HexNumber);
        byte b = byte.Parse(hex.Substring(4, 2), System.Globalization.NumberStyles.HexNumber);
        if (hex.Length == 8)
        {
            byte a = byte.Parse(hex.Substring(6, 2), System.Globalization.NumberStyles.HexNumber);
            return new Color32(r, g, b, a);
        }
        return new Color32(r, g, b, 255);
    }

    //颜色转16进制
    public static string ColorToHex(Color color)
    {
        Color32 color32 = color;
        // Always emits eight digits with alpha last, so the result can be passed back to
        // HexToColor.
        string hex = color32.r.ToString("X2") + color32.g.ToString("X2") + color32.b.ToString("X2") + color32.a.ToString("X2");
        return hex;
    }

    public static string PercentStr(int value, int div = 10)
    {
        // By default, value is in tenths: 125 gives 12.5%, and 120 gives 12% because a zero
        // remainder adds no decimal part.
        int integerValue = value % div;
        string s = (value / div).ToString();

        if (integerValue > 0)
        {
            s = s + "." + integerValue;
        }

        s += "%";

        return s;
    }

    public static float CalcValueUp35(int level, float value)
    {
        // Levels 36 to 38 get rising factors, and 39 to 49 all use 90/18, which is five times the
        // value. For example, level 38 turns 18 into 60. Any other level returns value unchanged.
        switch (level)
        {
            case 36:
                return value * 25 / 18;
            case 37:
                return value * 31 / 18;
            case 38:
                return value * 60 / 18;
            case 39:
                return value * 90 / 18;
            case 40:
                return value * 90 / 18;
            case 41:
                return value * 90 / 18;
            case 42:
                return value * 90 / 18;
            case 43:
                return value * 90 / 18;
            case 44:
                return value * 90 / 18;
            case 45:
                return value * 90 / 18;
            case 46:
                return value * 90 / 18;
            case 47:
                return value * 90 / 18;
            case 48:
                return value * 90 / 18;
            case 49:
                return value * 90 / 18;
            default:
                return value;
        }
    }
}
