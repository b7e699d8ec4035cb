/*
 * Holds the string constants for arrow directions and an Arrow record that reads its settings from
 * a JSON object.
 */
using SimpleJSON;
using UnityEngine;
using System;

	public class ArrowOrientation
	{
		public const string UP = "up";
		public const string DOWN = "down";
		public const string RIGHT = "right";
		public const string LEFT = "left";
	}

	public class Arrow
	{
		public bool enabled = false;
		public bool jumping = false;
		public string orientation = string.Empty;
		public float distance = 0;
		public float time = 0;
		public float x_move = 0;
		public string objectName = string.Empty;

		public Arrow()
		{
			
		}

		public Arrow(JSONClass data)
		{
			enabled = data["enabled"].AsBool;
			jumping = data["jumping"].AsBool;
			// Lowercased so that values such as "Up" match the lowercase constants above.
			orientation = data["orientation"].Value.ToLower();
			distance = data["distance"].AsFloat;
			time = data["time"].AsFloat;
			x_move = data["x_move"].AsFloat;

			// The object key is optional; without it, objectName stays empty.
			if (data.ContainsKey("object")) {
				objectName = data["object"].Value;
			}
		}
	}
