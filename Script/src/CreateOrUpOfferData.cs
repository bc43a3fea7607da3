/*
 * Plain holders for a material count and a Min/Max integer range.
 */
using System;

public class MaterialValue
{
	public string Id ;
	public string Type ;
	public int Count ;
}

public class MinMaxValue
{
	public int Min ;
	public int Max ;
	public int Diff { get { return Max - Min ; } }
}
