/*
 * Sends messages to Unity's Debug methods only when running in the editor, and makes sure the
 * logger singleton exists on each call.
 */
using UnityEngine;

public class ISN_Logger : ISN_Singleton<ISN_Logger>
{

	// Use this for initialization
	void Awake () 
	{
		DontDestroyOnLoad(this.gameObject);
	}	
		
	public void Create () {}

    public static void Log(object message, LogType logType = LogType.Log) {
        // Create does nothing; the call only makes Instance find or build the logger object.
        Instance.Create();


        if(Application.isEditor) {
            ISNEditorLog(logType, message);
        }

	}

    static void ISNEditorLog(LogType logType, object message) {
        switch (logType) {
            case LogType.Error:
                Debug.LogError(message);
                break;
            case LogType.Exception:
                // With the Exception type, the message must be an Exception or the cast throws.
                Debug.LogException((System.Exception)message);
                break;
            case LogType.Warning:
                Debug.LogWarning(message);
                break;
            default:
                Debug.Log(message);
                break;
            }
    }

}
