/*
 * Counts game overs and opens the rating popup on every seventh one, unless a saved flag has
 * turned the prompt off.
 */
using UnityEngine;

public class RatingManager : MonoBehaviour {
	public static RatingManager instance;

	private int gameoverCount = 0;

	private bool ratingShow = true;
	public bool RatingShow {
		get { return ratingShow; }
		set { ratingShow = value; }
	}

	void Start () {
		instance = this;

		// Only the exact saved strings "True" and "False" change the flag; any other value keeps
		// the default of true.
		switch (DataIOUtil.GetSaveDataByString (E.SAVEDATA_TYPE.RATINGSHOW)) {
		case "True":
			ratingShow = true;
			break;
		case "False":
			ratingShow = false;
			break;
		}
	}

	public void CheckRating () {
		// 关掉的时候
		if (ratingShow == false) {
			return;
		}
		gameoverCount++;

		// 每玩7次出现提示
		if (gameoverCount == 7) {
			gameoverCount = 0;
			PopupManager.instance.OpenPopup (PopupManager.PopupType.RATING);
		}
	}

	public void NoMoreRating () {
		DataIOUtil.SetSaveData (E.SAVEDATA_TYPE.RATINGSHOW, "False");
	}
}
