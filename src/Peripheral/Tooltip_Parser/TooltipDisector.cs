/*
 * Splits a field's Unity Tooltip text into trimmed property descriptions at each "|" outside
 * parentheses, and a field without a Tooltip gives an empty list.
 */
using System.Collections.Generic;
using System.Reflection;
using System.Text;
using UnityEngine;

namespace JSONLoader3.Peripheral.Tooltip_Parser;

public class TooltipDisector
{
    public static List<string> GetTooltipProperties(FieldInfo field)
    {
        var propertyToolTips = new List<string>();
        
        if (field.GetCustomAttribute<TooltipAttribute>() is not { } tooltip)
            return propertyToolTips;
        
        var sb = new StringBuilder();
        int nested = 0;
        foreach (char c in tooltip.tooltip)
        {
            if (c == '(') nested++;
            if (c == ')') nested--;

            // Only top-level bars split: "a | b (x|y) | c" gives ["a", "b (x|y)", "c"], and a
            // leading bar adds an empty first entry.
            if (c == '|' && nested == 0)
            {
                propertyToolTips.Add(sb.ToString().Trim());
                sb.Clear();
            }
            else
            {
                sb.Append(c);
            }
        }

        if (sb.Length > 0)
            propertyToolTips.Add(sb.ToString().Trim());

        return propertyToolTips;
    }
}
