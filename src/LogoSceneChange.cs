/*
 * Runs the logo scene. On wake it copies an older save file into the current save store and then
 * deletes the old files. It then fades the logo in and out, shows the loading object and loads the
 * Game scene in the background. While the scene runs, a flag lets the Escape or K key toggle an
 * exit popup, whose texts are filled from the text data each time it opens.
 */
using UnityEngine;
using System.Collections;
using UnityEngine.UI;

public class LogoSceneChange : MonoBehaviour
{
	public SpriteRenderer logoSprite;
	public GameObject loadingObj;
	public AudioSource audioSource;

	public PopupTextManager exitPopupTextManager;

	/// <summary>
	/// Starts fully transparent. Start changes only the alpha and writes the whole color back to
	/// the sprite at each step.
	/// </summary>
	private Color tempColor = new Color(1f, 1f, 1f, 0f);

	/// <summary>
	/// Lets one key both open and close the popup. OpenExitPopup and CloseExitPopup are the only
	/// writers.
	/// </summary>
	private bool isShowPopup = false;

	void Awake()
	{
		// Awake runs before Start, so InitData has already been called when Start reads the sound
		// setting.
		DataIOUtil.InitData();
		bool isOldTsv = Macaron.DataIOManager.CheckOldTSVExist("PDSaveData");
		if(isOldTsv == true)
		{
			// 이전 버전 저장파일 대응
			//유지보수용
			Debug.Log("OLD_GLMANAGER");
			// Loads the old tables so their rows can be copied. Each row is read by a fixed index
			// and its saveValue column.
			GLManager.LoadAllData();
			
			//saveData
			DataIOUtil.SetSaveData(E.SAVEDATA_TYPE.HIGHSCORE, GLManager.saveDataTableList[0]["saveValue"]);
			DataIOUtil.SetSaveData(E.SAVEDATA_TYPE.SOUNDONOFF, GLManager.saveDataTableList[1]["saveValue"]);
			DataIOUtil.SetSaveData(E.SAVEDATA_TYPE.DEAD, GLManager.saveDataTableList[2]["saveValue"]);
			DataIOUtil.SetSaveData(E.SAVEDATA_TYPE.DEADFRONT, GLManager.saveDataTableList[3]["saveValue"]);
			DataIOUtil.SetSaveData(E.SAVEDATA_TYPE.DEADBACK, GLManager.saveDataTableList[4]["saveValue"]);
			DataIOUtil.SetSaveData(E.SAVEDATA_TYPE.DRIBBLE, GLManager.saveDataTableList[5]["saveValue"]);
			DataIOUtil.SetSaveData(E.SAVEDATA_TYPE.SHOOT, GLManager.saveDataTableList[6]["saveValue"]);
			DataIOUtil.SetSaveData(E.SAVEDATA_TYPE.KILLBOSS1, GLManager.saveDataTableList[7]["saveValue"]);
			DataIOUtil.SetSaveData(E.SAVEDATA_TYPE.KILLBOSS2, GLManager.saveDataTableList[8]["saveValue"]);
			DataIOUtil.SetSaveData(E.SAVEDATA_TYPE.KILLBOSS3, GLManager.saveDataTableList[9]["saveValue"]);
			DataIOUtil.SetSaveData(E.SAVEDATA_TYPE.KILLBOSS4, GLManager.saveDataTableList[10]["saveValue"]);
			DataIOUtil.SetSaveData(E.SAVEDATA_TYPE.TUTORIAL, GLManager.saveDataTableList[11]["saveValue"]);
			DataIOUtil.SetSaveData(E.SAVEDATA_TYPE.HIGHPERFECT, GLManager.saveDataTableList[12]["saveValue"]);
			DataIOUtil.SetSaveData(E.SAVEDATA_TYPE.RATINGSHOW, GLManager.saveDataTableList[13]["saveValue"]);

			//costumeData
			try
			{
				// Each costume row has its own empty catch, so a row missing from an old save is
				// skipped and the rows after it are still copied. Row 0 goes to COIN, row 1 to
				// COSTUMEPRICE, and rows 2 to 12 to the costumes NORMAL through MEXICO.
				DataIOUtil.SetSaveData(E.SAVEDATA_TYPE.COIN, GLManager.costumeDataTableList[0]["saveValue"]);
			}
			catch
			{
			}
			try
			{
				DataIOUtil.SetSaveData(E.SAVEDATA_TYPE.COSTUMEPRICE, GLManager.costumeDataTableList[1]["saveValue"]);
			}
			catch
			{
			}

			try
			{
				DataIOUtil.SetCostumeData(E.COSTUMEDATA_TYPE.NORMAL, GLManager.costumeDataTableList[2]["saveValue"]);
			}
			catch
			{
			}
			try
			{
				DataIOUtil.SetCostumeData(E.COSTUMEDATA_TYPE.GERMANY, GLManager.costumeDataTableList[3]["saveValue"]);
			}
			catch
			{
			}
			try
			{
				DataIOUtil.SetCostumeData(E.COSTUMEDATA_TYPE.ITALY, GLManager.costumeDataTableList[4]["saveValue"]);
			}
			catch
			{
			}
			try
			{
				DataIOUtil.SetCostumeData(E.COSTUMEDATA_TYPE.BRAZIL, GLManager.costumeDataTableList[5]["saveValue"]);
			}
			catch
			{
			}
			try
			{
				DataIOUtil.SetCostumeData(E.COSTUMEDATA_TYPE.COTE, GLManager.costumeDataTableList[6]["saveValue"]);
			}
			catch
			{
			}
			try
			{
				DataIOUtil.SetCostumeData(E.COSTUMEDATA_TYPE.KOREA, GLManager.costumeDataTableList[7]["saveValue"]);
			}
			catch
			{
			}
			try
			{
				DataIOUtil.SetCostumeData(E.COSTUMEDATA_TYPE.ARGEN, GLManager.costumeDataTableList[8]["saveValue"]);
			}
			catch
			{
			}
			try
			{
				DataIOUtil.SetCostumeData(E.COSTUMEDATA_TYPE.DORT, GLManager.costumeDataTableList[9]["saveValue"]);
			}
			catch
			{
			}
			try
			{
				DataIOUtil.SetCostumeData(E.COSTUMEDATA_TYPE.INTER, GLManager.costumeDataTableList[10]["saveValue"]);
			}
			catch
			{
			}
			try
			{
				DataIOUtil.SetCostumeData(E.COSTUMEDATA_TYPE.HYUNDAI, GLManager.costumeDataTableList[11]["saveValue"]);
			}
			catch
			{
			}
			try
			{
				DataIOUtil.SetCostumeData(E.COSTUMEDATA_TYPE.MEXICO, GLManager.costumeDataTableList[12]["saveValue"]);
			}
			catch
			{
			}

			// The old files are removed only after their values are copied, so the next launch
			// finds no old save and skips this block. The delete of the costume file is guarded on
			// its own.
			Macaron.DataIOManager.DeleteOldTSV ("PDSaveData");
			Macaron.DataIOManager.DeleteOldTSV ("PDStageData");
			Macaron.DataIOManager.DeleteOldTSV ("PDTextData");
			Macaron.DataIOManager.DeleteOldTSV ("PDPatternData");
			try
			{
				Macaron.DataIOManager.DeleteOldTSV ("PDCostumeData");
			}
			catch
			{
			}
			// 이전 버전 저장파일 대응
		}
	}
	
	void Update ()
	{
		// Either key flips the popup: a closed popup opens and an open one closes.
		if (Input.GetKeyDown(KeyCode.Escape) || Input.GetKeyDown(KeyCode.K))
		{
			if(isShowPopup == false)
			{
				OpenExitPopup();
			}
			else if(isShowPopup == true)
			{
				CloseExitPopup();
			}
		}
	}

	public void OpenExitPopup()
	{
		isShowPopup = true;
		exitPopupTextManager.titleText.text = DataIOUtil.GetTextData (E.TEXTDATA_TYPE.EXITPOPUPTITLE);
		exitPopupTextManager.contentText.text = DataIOUtil.GetTextData (E.TEXTDATA_TYPE.EXITPOPUPCONTENT);
		exitPopupTextManager.button1Text.text = DataIOUtil.GetTextData (E.TEXTDATA_TYPE.ANSWER1);
		exitPopupTextManager.button2Text.text = DataIOUtil.GetTextData (E.TEXTDATA_TYPE.ANSWER4);
		// Stored texts can hold a backslash followed by n. Each field turns that pair into a real
		// line break, so a stored A\nB shows on two lines.
		if (exitPopupTextManager.titleText.text.Contains ("\\n")) {
			exitPopupTextManager.titleText.text = exitPopupTextManager.titleText.text.Replace ("\\n", "\n");
		}
		if (exitPopupTextManager.contentText.text.Contains ("\\n")) {
			exitPopupTextManager.contentText.text = exitPopupTextManager.contentText.text.Replace ("\\n", "\n");
		}
		if (exitPopupTextManager.button1Text.text.Contains ("\\n")) {
			exitPopupTextManager.button1Text.text = exitPopupTextManager.button1Text.text.Replace ("\\n", "\n");
		}
		if (exitPopupTextManager.button2Text.text.Contains ("\\n")) {
			exitPopupTextManager.button2Text.text = exitPopupTextManager.button2Text.text.Replace ("\\n", "\n");
		}
		// The popup is activated only after all four texts are set, so it does not appear showing
		// the previous text.
		exitPopupTextManager.gameObject.SetActive (true);
	}

	public void CloseExitPopup()
	{
		isShowPopup = false;
		exitPopupTextManager.gameObject.SetActive (false);
	}

	IEnumerator Start ()
	{
		// Music plays only when the sound setting is exactly the string On.
		if(DataIOUtil.GetSaveDataByString(E.SAVEDATA_TYPE.SOUNDONOFF).Equals("On"))
			audioSource.Play ();

		// Alpha rises by 0.05 every 0.05 s, so the fade-in takes about 20 steps, roughly one
		// second. The loop ends once alpha reaches 1.
		while(tempColor.a < 1f)
		{
			tempColor.a += 0.05f;
			logoSprite.color = tempColor;
			
			yield return new WaitForSeconds(0.05f);
		}
		
		// Holds the fully visible logo for one second, then fades it out at the same rate.
		yield return new WaitForSeconds(1f);
		
		while(tempColor.a > 0f)
		{
			tempColor.a -= 0.05f;
			logoSprite.color = tempColor;
			
			yield return new WaitForSeconds(0.05f);
		}

		// The loading object is shown before the asynchronous load starts. The scene switches once
		// Game has finished loading.
		loadingObj.SetActive (true);
		Application.LoadLevelAsync ("Game");
	}

	public void ExitGame()
	{
		// Quits the player. In the Unity editor this call does nothing.
		Application.Quit();
	}
}
