/*
 * Checks small helpers without a game run. HPlayerPrefsData must survive a JsonUtility round trip.
 * The parse helpers must return a fallback and pass a reason to an optional callback. DateTimeUtil
 * must convert to seconds and back.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using Xunit;

public class UtilTests
{
    [Fact]
    public void PlayerPrefsDataSurvivesJsonRoundTrip()
    {
        var data = new HPlayerPrefsData();
        data.SetInt("level", 7);
        data.SetFloat("speed", 1.5f);
        data.SetString("name", "Tom");
        var back = JsonUtility.FromJson<HPlayerPrefsData>(JsonUtility.ToJson(data));
        Assert.Equal(7, back.GetInt("level"));
        Assert.Equal(1.5f, back.GetFloat("speed"));
        Assert.Equal("Tom", back.GetString("name"));
        // A missing key returns the given default.
        Assert.Equal(3, back.GetInt("missing", 3));
    }

    [Fact]
    public void ParseFallsBackToDefaultAndReportsWhy()
    {
        string reason = null;
        Assert.Equal(42, HParse.TryParseOrDefault("42", 0));
        // On failure the callback receives the reason text, which names the exception type.
        Assert.Equal(5, HParse.TryParseOrDefault("x", 5, r => reason = r));
        Assert.Contains("FormatException", reason);
        var dict = new Dictionary<string, object> { { "n", "12" } };
        Assert.Equal(12, dict.TryGetValueOrDefault("n", 0));
        Assert.Equal(-1, dict.TryGetValueOrDefault("none", -1, r => reason = r));
        Assert.Contains("does not contain key", reason);
    }

    [Fact]
    public void DateTimeSecondsRoundTrip()
    {
        // The value has no fractional second, so a seconds-based conversion is expected to
        // round-trip exactly.
        var now = new DateTime(2026, 12, 14, 10, 30, 15);
        Assert.Equal(now, DateTimeUtil.ToDateTime(DateTimeUtil.FromDateTime(now)));
    }
}
