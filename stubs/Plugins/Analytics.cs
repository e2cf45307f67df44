// Stand-in for the Google Analytics plug-in (GoogleAnalyticsV4, EventHitBuilder): each hit is
// printed on one line instead of being sent.
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

/// <summary>
/// Holds one event hit's category, action, label, value and custom dimensions, which LogEvent reads
/// back and prints, with dimensions in index order.
/// </summary>
public class EventHitBuilder
{
    internal readonly SortedDictionary<int, string> m_Dimensions = new SortedDictionary<int, string>();
    internal string m_Category, m_Action, m_Label;
    internal long m_Value;

    public EventHitBuilder SetCustomDimension(int index, string value) { m_Dimensions[index] = value; return this; }
    public EventHitBuilder SetEventCategory(string category) { m_Category = category; return this; }
    public EventHitBuilder SetEventAction(string action) { m_Action = action; return this; }
    public EventHitBuilder SetEventLabel(string label) { m_Label = label; return this; }
    public EventHitBuilder SetEventValue(long value) { m_Value = value; return this; }
}

public class GoogleAnalyticsV4 : MonoBehaviour
{
    private string m_UserId;

    public void SetUserIDOverride(string userId) => m_UserId = userId;

    public void LogScreen(string title) => Console.WriteLine($"GA screen {title}");

    public void LogEvent(EventHitBuilder builder)
    {
        string dimensions = string.Concat(builder.m_Dimensions.Select(d => $" | cd{d.Key}={d.Value}"));
        Console.WriteLine($"GA event {builder.m_Category} | {builder.m_Action} | {builder.m_Label} | {builder.m_Value}{dimensions}".Replace("\r", string.Empty).Replace("\n", " "));
    }

    public void LogEvent(string eventCategory, string eventAction, string eventLabel, long value = 0) =>
        LogEvent(new EventHitBuilder().SetEventCategory(eventCategory).SetEventAction(eventAction).SetEventLabel(eventLabel).SetEventValue(value));
}
