/*
 * Runs a countdown that survives scene loads, after which the salesman appears. The deadline is
 * saved in a fixed invariant format. A private clock ticks one second at a time on real time, and
 * the timer coroutine restarts itself each second. When the deadline passes, AppearSalesman
 * becomes true; setting it false starts a fresh three-minute countdown. Pausing stops both
 * coroutines, and resuming rebuilds the clock from DateTime.Now and the saved deadline.
 */
using UnityEngine;
using System.Collections;
using System;
using System.Globalization;

public class SalesmanManager : MonoBehaviour {
	public static SalesmanManager instance;

	private DateTime curTime; 			// 現在の日時
	private TimeSpan compareTime; 		// 現在の日時とリチャージタイムの差
	private DateTime rechargeTime; 		// リチャージをカウントする時間
	private bool appearSalesman;		// リチャージお知らせ時かどうか
	public DateTime RechargeTime {
		get { return rechargeTime; }
		set {
			rechargeTime = value;
			// This format must match the ParseExact format in InitSalesmanInfo, or reading the
			// deadline back fails.
			DataIOUtil.SetSaveData (E.SAVEDATA_TYPE.RECHARGETIME, value.ToString ("MM/dd/yyyy HH:mm:ss", CultureInfo.InvariantCulture));
		}
	}
	public bool AppearSalesman {
		get { return appearSalesman; }
		set { 
			appearSalesman = value;
			if (value == false) {
				// リチャージ時間を過ぎるとリチャージカウントタイマー開始
				RechargeTime = curTime.Add (RECHARGE_TIMESPAN);
				isRunningTimer = true;
				StartCoroutine ("CoRechargeTimer");
			}
			if(Application.loadedLevelName.Equals("Game")) {
				UIManager.instance.IsRunningTimerListener(isRunningTimer);
			}
			
		}
	}

	private bool isRunningTimer;	// リチャージタイムカウンタ実行中かどうか
	private bool isPause;

	private readonly TimeSpan RECHARGE_TIMESPAN = new TimeSpan(0, 3, 0);

	void Awake () {
		instance = this;
		DontDestroyOnLoad (this);
	}

	void Start () {
		InitSalesmanInfo ();
	}

	//Salesmanの情報現在の時刻と売り出し準備時間を持ってくる
	public void InitSalesmanInfo () {
		// 現在の時刻情報と売り出し準備時間情報を持ってくる
		curTime = DateTime.Now;
		// The coroutines are started by name so that OnApplicationPause can stop them by the same
		// name.
		StartCoroutine ("CoStartClock");
		rechargeTime = DateTime.ParseExact(DataIOUtil.GetSaveDataByString (E.SAVEDATA_TYPE.RECHARGETIME), "MM/dd/yyyy HH:mm:ss", CultureInfo.InvariantCulture);
		compareTime = curTime - rechargeTime;
		// 売り出し準備時間が過ぎていると売り出しオブジェクトが出てくる
		if (compareTime.TotalSeconds > 0) {
			AppearSalesman = true;
		} else {
			// 売り出し準備時間を計るタイマー開始
			appearSalesman = false;
			StartCoroutine ("CoRechargeTimer");
		}
	}
	
	/// <summary>
	/// 売り出し準備時間を計るカウンター
	/// </summary>
	private IEnumerator CoRechargeTimer () {
		isRunningTimer = true;
		// 現在の時刻と売り出し準備時間の差をUIに反映
		compareTime = rechargeTime - curTime;
		// 時間が過ぎると売り出し開始
		if (compareTime.TotalSeconds < 0) {
			isRunningTimer = false;
			AppearSalesman = true;
			yield break;
		}
		
		if(Application.loadedLevelName.Equals("Game")) {
			// Worked example: 2 minutes 5 seconds left shows "02:05". The fixed leading "0" fits a
			// remaining time under ten minutes.
			UIManager.instance.rechargeTimeText.text = string.Format ("0{0}:{1}{2}", compareTime.Minutes, compareTime.Seconds < 10 ? "0" : string.Empty, compareTime.Seconds);
		}

		// 秒タイマー
		yield return StartCoroutine ("WaitForRealSeconds", 1f);
		
		// もう一度動く
		StartCoroutine ("CoRechargeTimer");
	}

	// 現在の時刻を更新するメソッド
	private IEnumerator CoStartClock () {
		// 時刻更新
		yield return StartCoroutine ("WaitForRealSeconds", 1f);
		curTime = curTime.AddSeconds (1);
		StartCoroutine ("CoStartClock");
	}

	// 指定の時刻カウンタ
	private IEnumerator WaitForRealSeconds (float time) {
		float start = Time.realtimeSinceStartup;
		// Real time since startup is unaffected by Time.timeScale, so the clock keeps ticking
		// while game time is slowed or stopped.
		while (Time.realtimeSinceStartup < start + time) {
			yield return null;
		}
	}

	//ゲームの一時停止コール
	public void OnApplicationPause (bool isPause) {
		switch (isPause) {
		case false :
			// Resuming reruns InitSalesmanInfo, which resyncs curTime to DateTime.Now and restarts
			// the clock and the countdown.
			if(this.isPause == true) {
				this.isPause = false;
				InitSalesmanInfo ();
			}
			break;
		case true :
			this.isPause = true;
			StopCoroutine ("CoStartClock");
			StopCoroutine ("CoRechargeTimer");
			isRunningTimer = false;
			break;
		}
	}
}
