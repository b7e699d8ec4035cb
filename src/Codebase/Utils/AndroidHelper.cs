/*
 * Returns the Android build serial, or a fresh random GUID when the serial is empty or contains
 * the placeholder value, so the result differs between calls in that case.
 */
using UnityEngine;

public static class AndroidHelper {
	private const string SerialFieldName	= "SERIAL";
	private const string ErrorSerial		= "NOUSERID";
	private const string DefaultSerial		= "0123456789ABCDEF";
	private const string JavaClass			= "android.os.Build";

	public static string GetDeviceSerialNumber() {
		string buildSerial = string.Empty;
		// The using block disposes the Java class reference after the field is read.
		using(AndroidJavaClass buildClass = new AndroidJavaClass(JavaClass)) {
			if (null != buildClass) {
				buildSerial = buildClass.GetStatic<string>(SerialFieldName);
			}
		}

		if (string.IsNullOrEmpty(buildSerial) || buildSerial.Contains(DefaultSerial)) {
			buildSerial = System.Guid.NewGuid().ToString();
		}

		return !string.IsNullOrEmpty(buildSerial) ? buildSerial : ErrorSerial;
	}
}
