/*
 * Stores the JSON in a file under persistentDataPath and reads it back, reporting results through
 * static events. Each operation runs as a coroutine that first waits one frame, so the events fire
 * after the caller returns and has had the chance to subscribe. The coroutine then destroys the
 * object's GameObject, so one instance serves one operation.
 */
using UnityEngine;
using System;
using System.Collections;
using System.IO;

public class IDCloudEditorBinding : MonoBehaviour
{
	private const string CLOUD_FILE_NAME = "EditorCloud.json";

	public static event Action EventSendingToCloudSuccess;
	public static event Action<string> EventSendingToCloudFailed;
	public static event Action<string> EventLoadingFromCloudSuccess;
	public static event Action<string> EventLoadingFromCloudFailed;

	private static string CloudFilePath
	{
		get
		{
			return Path.Combine(Application.persistentDataPath, CLOUD_FILE_NAME);
		}
	}

	public void SendToCloud(string strJSon)
	{
		StartCoroutine(Send(strJSon));
	}

	public void LoadFromCloud()
	{
		StartCoroutine(Load());
	}

	private IEnumerator Send(string strJSon)
	{
		yield return null;

		string strError = null;

		try
		{
			File.WriteAllText(CloudFilePath, strJSon);
		}
		catch (Exception e)
		{
			// Any I/O exception becomes the failure message, so nothing is thrown out of the
			// coroutine.
			strError = e.Message;
		}

		if (strError == null)
		{
			if (EventSendingToCloudSuccess != null)
			{
				EventSendingToCloudSuccess();
			}
		}
		else if (EventSendingToCloudFailed != null)
		{
			EventSendingToCloudFailed(strError);
		}

		Destroy(gameObject);
	}

	private IEnumerator Load()
	{
		yield return null;

		string strJSon = null;
		string strError = null;

		try
		{
			if (File.Exists(CloudFilePath))
			{
				strJSon = File.ReadAllText(CloudFilePath);
			}
			else
			{
				// A missing file is reported through the failure event rather than as an empty
				// success.
				strError = "No data in the cloud";
			}
		}
		catch (Exception e)
		{
			strError = e.Message;
		}

		if (strError == null)
		{
			if (EventLoadingFromCloudSuccess != null)
			{
				EventLoadingFromCloudSuccess(strJSon);
			}
		}
		else if (EventLoadingFromCloudFailed != null)
		{
			EventLoadingFromCloudFailed(strError);
		}

		Destroy(gameObject);
	}
}
