/*
 * Holds the builder camera's facing. Keys and UI buttons step through CameraDirection, rotate the
 * camera to the matching entry of directions and pass the new direction to every registered
 * listener. A and PreviousDirection step forward, wrapping from West to All, while D and
 * NextDirection step backward, wrapping from All to West.
 */
using System;
using UnityEngine;
using UnityEngine.UI;

public class CameraController_Builder : MonoBehaviour
{
	public static CameraController_Builder Instance;
	public CameraDirection CamDirection { get; protected set; }
	private System.Action<CameraDirection> cbCameraDirectionChanged;

	public Text directionText;

	[SerializeField]
	private Transform[] directions;

	private void OnEnable()
	{
		//Making sure there is only one Camera Controller
		if (Instance != null)
		{
			Debug.LogError("-- CameraController_Builder -- You cannot have two of these");
			return;
		}
		Instance = this;
	}

	private void Update()
	{
		if(Input.GetKeyDown(KeyCode.A))
		{
			if(CamDirection == CameraDirection.West)
			{
				CamDirection = CameraDirection.All;
			}
			else
			{
				CamDirection += 1;
			}

			directionText.text = CamDirection.ToString();
			transform.localRotation = directions[(int)CamDirection].rotation;
			TriggerTileCheckWithCameraCB();
		}

		if(Input.GetKeyDown(KeyCode.D))
		{
			if (CamDirection == CameraDirection.All)
			{
				CamDirection = CameraDirection.West;
			}
			else
			{
				CamDirection -= 1;
			}

			directionText.text = CamDirection.ToString();
			transform.localRotation = directions[(int)CamDirection].rotation;
			TriggerTileCheckWithCameraCB();
		}
	}

	public void NextDirection()
	{
		if (CamDirection == CameraDirection.All)
		{
			CamDirection = CameraDirection.West;
		}
		else
		{
			CamDirection -= 1;
		}

		directionText.text = CamDirection.ToString();
		transform.localRotation = directions[(int)CamDirection].rotation;
		TriggerTileCheckWithCameraCB();
	}

	public void PreviousDirection()
	{
		if (CamDirection == CameraDirection.West)
		{
			CamDirection = CameraDirection.All;
		}
		else
		{
			CamDirection += 1;
		}

		directionText.text = CamDirection.ToString();
		transform.localRotation = directions[(int)CamDirection].rotation;
		TriggerTileCheckWithCameraCB();
	}

	public void TriggerTileCheckWithCameraCB()
	{
		// Also called from outside to force a redraw without turning; with no listeners it does
		// nothing.
		if(cbCameraDirectionChanged != null)
		{
			cbCameraDirectionChanged(CamDirection);
		}
	}

	public void RegisterCameraDirectionChanged(Action<CameraDirection> callback)
	{
		// Listeners are combined into one delegate and run in the order they were registered.
		cbCameraDirectionChanged += callback;
	}

	public void UnregisterCameraDirectionChanged(Action<CameraDirection> callback)
	{
		cbCameraDirectionChanged -= callback;
	}

}
