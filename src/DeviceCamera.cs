/*
 * Wraps native iOS calls that read and request camera permission, and relays the asynchronous
 * answer from the native side to C# subscribers through a static event.
 */
using System.Runtime.InteropServices;
using UnityEngine;

public class DeviceCamera {
	public enum AccessStatus {
		NOT_DETERMINED = 0,
		RESTRICTED     = 1,
		DENIED         = 2,
		AUTHORISED     = 3
	};

	/// <summary>
	/// "__Internal" binds to native code statically linked into the iOS app.
	/// </summary>
	[DllImport( "__Internal" )]
	static extern int _GetCameraAuthorised();

	/// <summary>
	/// Its bool result is discarded by RequestCameraAuthorisation.
	/// </summary>
	[DllImport( "__Internal" )]
	static extern bool _RequestCameraAuthorisation();

	/// <summary>
	/// Return the access to the camera in its AccessStatus format, see the AccessStatus enum
	/// for more detail.
	/// </summary>
	public static AccessStatus GetCameraAuthorised () {
		return (AccessStatus) _GetCameraAuthorised();
	}

	/// <summary>
	/// Request authorisation to use the camera.  The CameraAuthorisedDelegate will be called
	/// when the access has been granted or denied.
	/// </summary>
	public static void RequestCameraAuthorisation () {
		_RequestCameraAuthorisation();
	}

	public delegate void CameraAuthorisedDelegate( bool granted );

	/// <summary>
	/// Backing field for the event; null until the first subscriber is added.
	/// </summary>
	static CameraAuthorisedDelegate _cameraAuthorised;
	/// <summary>
	/// Subscribe to this delegate to know if the application is granted authorisation to access the Camera. 
	/// </summary>
	/// <value>Camera authorised.</value>
	public static event CameraAuthorisedDelegate CameraAuthorised {
		add { _cameraAuthorised += value; }
		remove { _cameraAuthorised -= value; }
	}
	
	/// <summary>
	/// Internal method called from the native iOS plugin.  This method in turn invokes the CameraAuthorised delegate.
	/// </summary>
	/// <param name="granted">If set to <c>true</c> granted.</param>
	public static void OnCameraAuthorised ( bool granted) {
		// Skipped with no subscribers, since invoking a null delegate would throw.
		if ( _cameraAuthorised != null ) {
			_cameraAuthorised( granted);
		}
	}
}
