using UnityEngine;
using System;
using System.Xml;

public class WMUtils
{
	public static XmlDocument createXml(string pText)
	{
		XmlDocument xml = new XmlDocument();
		xml.LoadXml(pText);
		return xml;
	}

	// Whether the day of pDate is today or a later day
	public static bool isTodayOrLater(DateTime pDate)
	{
		return pDate.Date >= DateTime.Today;
	}

	// Degrees of the vector, counter-clockwise from the x axis
	public static float getAngleFromVector(Vector3 pVector)
	{
		return Mathf.Atan2(pVector.y, pVector.x) * WMMath.RAD_TO_DEG;
	}
}
