// Stand-in for the game engine (UnityEngine): cameras, Camera.main and screen-to-world mapping.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
	public class Camera : Behaviour
	{
		static readonly List<Camera> cameras = new List<Camera>();
		public Camera() { cameras.Add(this); }

		public float fieldOfView { get; set; } = 60;
		public float orthographicSize { get; set; } = 5;
		public bool orthographic { get; set; }

		// The enabled camera on an active object named "Main Camera".
		public static Camera main
		{
			get
			{
				cameras.RemoveAll(c => !c);
				return cameras.Find(c => c.on && !c.gameObject.template && c.gameObject.activeInHierarchy && c.name == "Main Camera");
			}
		}

		// Screen pixels (origin bottom left) and a depth along the view to a world point.
		public Vector3 ScreenToWorldPoint(Vector3 position)
		{
			Resolution r = Screen.currentResolution;
			float h = r.height / 2f, nx = (position.x - r.width / 2f) / h, ny = (position.y - h) / h;
			float half = orthographic ? orthographicSize : position.z * (float)Math.Tan(fieldOfView * Math.PI / 360);
			Quaternion q = transform.rotation;
			return transform.position + Quaternion.Rotate(q, new Vector3(nx * half, ny * half, position.z));
		}
	}
}
