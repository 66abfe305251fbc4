using UnityEngine;

/// <summary>
/// UniWebView helper. Provide some useful method to use. 
/// </summary>
public class UniWebViewHelper
{
	/// <summary>
	/// Gets the height of the screen. Wrap for native method.
	/// </summary>
	/// <value>The height of the screen.</value>
	public static int screenHeight {
		get {
			return Screen.height;
		}
	}
	
	/// <summary>
	/// Gets the width of the screen. Wrap for native method.
	/// </summary>
	/// <value>The width of the screen.</value>
	public static int screenWidth {
		get {
			return Screen.width;
		}
	}
	
	/// <summary>
	/// Gets the screen scale. For iOS only now. Due to the native retina support.
	/// </summary>
	/// <value>The screen scale.</value>
	public static int screenScale {
		get {
			return 1;
		}
	}

	public static string streamingAssetURLForPath(string path)
	{
		#if UNITY_EDITOR
		return "file://" + Application.streamingAssetsPath + "/" + path;	
		#elif UNITY_IOS
		return "file://" + Application.streamingAssetsPath + "/" + path;
		#else
		return "file:///android_asset/" + path;
		#endif
	}


}
