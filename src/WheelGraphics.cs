/*
 * Serializable pair of WheelGraphicsData sets, named normal and speed.
 */
using System;

[Serializable]
public class WheelGraphics
{
	public WheelGraphicsData normal = new WheelGraphicsData();

	public WheelGraphicsData speed = new WheelGraphicsData();
}
