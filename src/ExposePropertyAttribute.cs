/*
 * Marker attribute with no data, allowed only on properties.
 */
using System;

[AttributeUsage(AttributeTargets.Property)]
public class ExposePropertyAttribute : Attribute
{

}
