using System;
using System.Text;
using System.IO;
using System.Globalization;
using UnityEngine;

/// <summary> Utilities class. </summary>
public static class Util
{
	//--------------------------------------------------------------
	// Calculates the angle from one direction vector to another in degrees.
	public static float Angle( Vector3 from, Vector3 to )
	{
		// The result runs from -180 to 180 and is signed by the Y of the cross product. Forward to
		// right gives +90; forward to left gives -90.
		return Vector3.Angle(to, from) * (Vector3.Cross(from, to).y < 0 ? -1 : 1);
	}

	//--------------------------------------------------------------
	// Determines whether the specified float like a and b are approximately equal to within the given float epsilon.
	public static bool Approximately( float a, float b, float epsilon )
	{
		// A difference exactly equal to epsilon counts as not equal.
		return Mathf.Abs(a - b) < epsilon;
	}

	/// <summary>
	/// Lerp function that has equal speed at all times
	/// </summary>
	/// <param name="a">Starting value.</param>
	/// <param name="b">Ending value.</param>
	/// <param name="t">0~1 normalized value.</param>
	/// <returns></returns>
	public static float Lerp( float a, float b, float t )
	{
		// t is not clamped: a 0, b 10, t 1.5 gives 15.
		return ( 1 - t ) * a + b * t;
	}

	/// <summary>
	/// Slerp function that has slow starting speed and fast ending speed
	/// </summary>
	/// <param name="a">Starting value.</param>
	/// <param name="b">Ending value.</param>
	/// <param name="t">0~1 normalized value.</param>
	/// <returns></returns>
	public static float Slerp(  float a, float b, float t )
	{
		// t 0.5 gives sin(45°) ≈ 0.707 of the way from a to b.
		float tAcceleratedValue = Mathf.Sin(t * Mathf.PI / 2);
		return Mathf.Lerp( a, b, tAcceleratedValue );
	}

	/// <summary>Get time passed since last saved time</summary>
	/// <param name="strTimeID"></param>
	/// <returns>Time span passed since last save</returns>
	public static TimeSpan GetPassedTimeSinceLastTime(string strTimeID)
	{
		CultureInfo info = new CultureInfo("en-US");

		// A missing key falls back to now, so the first call returns about zero. A string that
		// fails to parse also gives zero.
		string strPreviousTime = PlayerPrefsWrapper.GetString(strTimeID, System.DateTime.Now.ToString(info.DateTimeFormat));

		try
		{
			DateTime cPrevDate = System.DateTime.Parse(strPreviousTime, info);
			DateTime cNextDate = System.DateTime.Now;

			return cNextDate.Subtract(cPrevDate);
		}
		catch (System.Exception cERROR)
		{
			Debug.LogWarning("Nie udało sie wczytywanie date wyjscia = " + cERROR.Message);
			return new System.TimeSpan(0, 0, 0);
		}
	}

	/// <summary>Get Time Span between previous and next date</summary>
	/// <returns> Time Span between previous and next date</returns>	
	public static TimeSpan GetPassedTime(System.DateTime prevDate, System.DateTime nextDate)
	{
		return nextDate.Subtract(prevDate);
	}

	/// <summary> Saves time as string in prefs. </summary>
	/// <seealso cref="LoadTime"></seealso>
	/// <param name="strTimeID"> Name of time. </param>
	/// <param name="cDate"> time to be saved </param>
	public static void SaveTime(string strTimeID, System.DateTime cDate)
	{
		// A fixed en-US culture keeps the saved text readable by LoadTime whatever the device's
		// locale.
		CultureInfo info = new CultureInfo("en-US");
		PlayerPrefsWrapper.SetString(strTimeID, cDate.ToString(info.DateTimeFormat));
	}

	/// <summary> Loads time from prefs. </summary>
	/// <seealso cref="SaveTime"></seealso>
	/// <param name="strTimeID"> Name of time. </param>
	/// <returns> Loaded time from preferences. </returns>
	public static System.DateTime LoadTime(string strTimeID)
	{
		CultureInfo info = new CultureInfo("en-US");

		// A missing key or a parse failure returns the current time.
		string strTime = PlayerPrefsWrapper.GetString(strTimeID, System.DateTime.Now.ToString(info.DateTimeFormat));

		try
		{
			return System.DateTime.Parse(strTime, info);
		}
		catch (System.Exception cERROR)
		{
			Debug.LogWarning("Nie uda�o sie wczytywanie date wyjscia = " + cERROR.Message);
			return System.DateTime.Now;
		}
	}

	//--------------------------------------------------------------
	// Gets the string from the bytes.
	public static string GetString( byte[] strBytes )
	{
		// Encoding.Unicode is UTF-16 little-endian with no BOM, two bytes per character: "ab" is 4
		// bytes.
		return Encoding.Unicode.GetString(strBytes);
	}

	//--------------------------------------------------------------
	// Gets the bytes from the string.
	public static byte[] GetBytes( string strText )
	{
		return Encoding.Unicode.GetBytes(strText);
	}

	//--------------------------------------------------------------
	// Reads lines of Unicode text from a file.
	public static string[] ReadAllLines( string path )
	{
		try
		{
			// Any read error is logged and gives an empty array.
			return File.ReadAllLines(path);
		}
		catch( System.Exception cERROR )
		{
			Debug.LogError("Exception -> ReadAllLines -> Path = " + path + "-> \n" + cERROR.Message);
			return new string[0];
		}
	}

	//--------------------------------------------------------------
	// Writes the lines to the file.  The file is overwritten if it already exists.
	public static void WriteAllLines( string path, string[] vAllLines )
	{
		File.WriteAllLines(path, vAllLines);
	}

	//--------------------------------------------------------------
	// Reads contents from a file into a string.
	public static string ReadAllText( string filename )
	{
		string vText = string.Empty;
		// With detection on, a BOM selects the encoding; without one the text is read as UTF-8.
		using (StreamReader cReader = new StreamReader(filename, true))
		{
			vText = cReader.ReadToEnd();
		}
		return vText;
	}

	//--------------------------------------------------------------
	// Writes the string contents into a file.
	public static void WriteAllText( string filename, string contents )
	{
		using (StreamWriter cWriter = new StreamWriter(filename))
		{
			cWriter.Write(contents);
		}
	}

	//--------------------------------------------------------------
	// Gets the screen shot.
	public static Texture2D GetScreenShot( Camera coCamera, int nWidth, int nHeight, int nDepthBuffer )
	{
		RenderTexture	cSnapRenderTexture = RenderTexture.GetTemporary( nWidth, nHeight, nDepthBuffer );
		// ReadPixels copies from RenderTexture.active, so it must be this texture before reading.
		RenderTexture.active = cSnapRenderTexture;
		coCamera.targetTexture = cSnapRenderTexture;

		if( nWidth != Screen.width || nHeight != Screen.height )
		{
			// A size other than the screen's needs the aspect recomputed from the new target.
			coCamera.ResetAspect();
		}
		
		// "render" it to our snap RenderTexture
		coCamera.Render();
		
		//	2. read it into a new Texture2D
		Texture2D cSnapTex = new Texture2D(cSnapRenderTexture.width, cSnapRenderTexture.height, TextureFormat.ARGB32, false);
		cSnapTex.ReadPixels( new Rect(0, 0, cSnapRenderTexture.width, cSnapRenderTexture.height), 0, 0 );
		
		// The camera goes back to the screen, and the temporary texture returns to the pool.
		coCamera.targetTexture = null;
		RenderTexture.active = null;
		RenderTexture.ReleaseTemporary( cSnapRenderTexture );

		return cSnapTex;
	}

	//--------------------------------------------------------------
	// Opens the facebook page.
	public static void OpenFacebookPage( string strFacebookHttp, string strFacebookLink )
	{
		float fStartTime = Time.realtimeSinceStartup;
		Application.OpenURL( strFacebookLink );
		
		// The http link opens as well when the first call returned within one second of real time.
		if(Time.realtimeSinceStartup - fStartTime <= 1.0f)
		{
			Application.OpenURL( strFacebookHttp );
		}
	}
	
	//--------------------------------------------------------------
	// Finds the index of the given character in the font texture
	private static int FindCharacter( char id, Font font)
	{
		int nIndex = -1;
		CharacterInfo[] charsInfos = font.characterInfo;
		for(int i=0; i<charsInfos.Length; i++)
		{
			// Returns -1 when no entry's index matches the character.
			if(charsInfos[i].index == id)
			{
				nIndex = i;
				break;
			}
		}
		return nIndex;
	}

	/// <summary>
	/// Gets the path of the file to load with Resources.LoadAsync().
	/// </summary>
	/// <returns>The resource file path.</returns>
	/// <param name="strFileName">File name you want to load.</param>
	public static string GetResourceFilePath(string strFileName )
	{
		if (!string.IsNullOrEmpty(strFileName))
		{
			// "Assets/Resources/UI/icon.png" becomes "UI/icon". A null or empty name is logged and
			// returned as it is.
			if (strFileName.Contains("Assets/Resources/"))
			{
				strFileName = strFileName.Substring( "Assets/Resources/".Length ); // Remove substring
			}

			int nIndex = strFileName.LastIndexOf('.');
			if (nIndex >= 0)
			{
				strFileName = strFileName.Remove(nIndex, strFileName.Length - nIndex); // Remove extension
			}
		}
		else
		{
			Debug.LogError("Error -> GetFileDir -> String is Null or Empty !");
		}
		return strFileName;
	}

	/// <summary>
	/// Formats score by inserting dots.
	/// </summary>
	/// <param name="nScore"> Score to Format.</param>
	/// <returns> Formated score. </returns>
	public static string FormatScore(int nScore)
	{
		// Pads to nine digits, then inserts dots: 1234567 becomes "001.234.567".
		string strScore = nScore.ToString("D9");
		strScore = strScore.Insert(3, ".");
		strScore = strScore.Insert(7, ".");
		return strScore;
	}

	/// <summary>
	/// Reduces text size.
	/// </summary>
	/// <param name="strText"> Text to reduce. </param>
	/// <param name="fWidth"> Target width. </param>
	/// <param name="textMesh"> Text mesh object. </param>
	/// <param name="cFinish"> Char that will be added at the end of text </param>
	/// <returns> New text that is </returns>
	public static string ReduceTextSize(string strText, float fWidth, TextMesh textMesh, char cFinish = '…' )
	{
		string[] vWords = strText.Split(' ');

		if (vWords == null || vWords.Length == 0)
			return strText;

		// Only the first word is returned.
		return vWords[0];
	}




	//--------------------------------------------------------------
	// Shares the image to sd card. Calculates the path and calls ShareImage.
	public static void ShareImage(string strFileName, Texture2D coTexture2D, string strAlbumName, string strTitle, string strSubject, string strText, System.Action actionCanceled, System.Action<string> actionCompleted )
	{
		try
		{
			byte[] pngShot = coTexture2D.EncodeToPNG();

			string strPath = Application.persistentDataPath + "/" + strFileName;
			// FileMode.Create overwrites an earlier file of the same name.
			FileStream cStream = new FileStream( strPath, FileMode.Create, FileAccess.Write );
			cStream.Write (pngShot, 0, pngShot.Length);
			cStream.Close();

			ShareImage( strPath, strAlbumName, strTitle, strSubject, strText, actionCanceled, actionCompleted );
		}
		catch( System.Exception cERROR )
		{
			Debug.LogError(cERROR);
			EtceteraWrapper.ShowAlertWithTitleMessageAndButtons("Error!", "Could not save picture!", new string[]{ "OK" });
		}
	}

	//--------------------------------------------------------------
	// Shares the screenshot to ad card. Captures the screenshot into file and calls ShareImage
	public static void ShareScreenshot( string strFileName, string strAlbumName, string strTitle, string strSubject, string strText, System.Action actionCanceled = null, System.Action<string> actionCompleted = null )
	{
		try
		{
			//2. Capture Screeen
			Application.CaptureScreenshot( strFileName );

			//3. Share Screenshot
			string strPath = Application.persistentDataPath + "/" + strFileName;
			ShareImage( strPath, strAlbumName, strTitle, strSubject, strText, actionCanceled, actionCompleted );
		}
		catch( System.Exception cERROR )
		{
			Debug.LogError(cERROR);
			EtceteraWrapper.ShowAlertWithTitleMessageAndButtons("Error!", "Could not save picture!", new string[]{ "OK" });
		}
	}

	//--------------------------------------------------------------
	// Shares the image from path.
	static void ShareImage( string strPath, string strAlbumName, string strTitle, string strSubject, string strText, System.Action actionCanceled = null, System.Action<string> actionCompleted = null )
	{
		try
		{
			//Saving Path
			PlayerPrefsWrapper.SetString("ShareImgPath", strPath);
		}
		catch (System.Exception cERROR)
		{
			Debug.LogError(cERROR);
			EtceteraWrapper.ShowAlertWithTitleMessageAndButtons("Error!", "Could not save picture!", new string[]{ "OK" });
			
		}
	}
	
	//--------------------------------------------------------------
	// Evs the share canceled. Evs the listener of sharing canceled.
	private static void EvShareCanceled()
	{
		// A cancel cleans up the same way as a completed share.
		EvShareCompleted( "Canceled" );
	}
	
	//--------------------------------------------------------------
	// Evs the share completed. Cleans file with last saved image.
	private static void EvShareCompleted( string strType )
	{
		string strShareImgPath = PlayerPrefsWrapper.GetString("ShareImgPath", string.Empty);
		// A failed delete is only logged; the stored path is left as it is.
		if( strShareImgPath != string.Empty )
		{
			try
			{
				File.Delete(strShareImgPath);
			}
			catch( System.Exception cERROR )
			{
				Debug.LogError("EvShareCompleted: Nie udalo sie usunac pliku " + strShareImgPath + "\n" + cERROR.Message );
			}
		}
		
	}
}
