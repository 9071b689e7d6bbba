/*
 * Loads player names and avatar images from the social platform, both for the local player and for
 * six ranking slots shown by RankingManager. LoadProfile decides, slot by slot, whether to show a
 * cached result, keep a running load or queue a fetch. StartProfilePromise then passes all queued
 * fetches to Promise.AllSequentially. A fetch shows placeholders, calls Social.LoadUsers and, on
 * success, starts a coroutine that waits for the image, caches the result and updates the UI.
 * SetNeedProfiles marks every slot stale, and WaitRankingBoardProfileImage asks for one slot's
 * sprite to be copied to the ranking board.
 */
using System;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.SocialPlatforms;
using System.Collections;
using System.Collections.Generic;
using uPromise;

public class ProfileLoader : MonoBehaviour
{
	/// <summary>
	/// Set in Awake. Other classes reach the live loader through it.
	/// </summary>
	public static ProfileLoader instance;

	[HideInInspector]	public string				myName;
	[HideInInspector]	public Sprite				myProfileImage;
	[HideInInspector]	public bool					isConnectingMyProfile;
	[HideInInspector]	public bool					isDefaultImage = true;

	/// <summary>
	/// Fetches waiting to run. Each entry starts its slot's load only when it is invoked, so
	/// nothing contacts the platform before StartProfilePromise.
	/// </summary>
	[HideInInspector]	public List <Func<Promise>>	promiseList = new List<Func<Promise>>();

	/// <summary>
	/// Per-slot caches, indexed 0 to 5. A slot's entries hold a result once isNeedProfiles for that
	/// slot is false.
	/// </summary>
	Sprite[]	rankerProfileSprites	= new Sprite[6];
	string[]	rankerProfileNames		= new string[6];
	/// <summary>
	/// True means the slot must be fetched again. Each slot's coroutine sets it to false after
	/// caching its result.
	/// </summary>
	bool[]		isNeedProfiles			= new bool[] {true, true, true, true, true, true};

	/// <summary>
	/// True from the start of a slot's fetch until its coroutine finishes or the platform returns
	/// no user.
	/// </summary>
	[HideInInspector]	public bool[]		isConnectingProfiles		= new bool[6];

	/// <summary>
	/// The slot whose finished sprite also goes to the ranking board. -1 means none, since slots
	/// run from 0 to 5.
	/// </summary>
	int waitUserIndex = -1;

	void Awake ()
	{
		instance = this;
		// Kept across scene loads, so the cached profiles and any coroutines running on this
		// object survive a scene change.
		DontDestroyOnLoad (this);
	}

	public void SetNeedProfiles ()
	{
		// Only the flags are reset. The old names and sprites stay in the caches until a new fetch
		// for the slot overwrites them.
		for (int i = 0; i < isNeedProfiles.Length; ++i) {
			isNeedProfiles [i] = true;
		}
	}

	Func<Promise> CreateLoadUsersDeferred (int userIndex, string userId)
	{
		// Created outside the lambda, so every call of the returned function shares this one
		// deferred.
		var deferred = new Deferred<IUserProfile[]>();
		Func<Promise> promise = () => {
			// While the request is out, the slot shows the default sprite, the text Loading... and
			// its loading object.
			this.isConnectingProfiles[userIndex] = true;
			this.rankerProfileSprites[userIndex] = RankingManager.instance.defaultProfileSprite;
			this.rankerProfileNames[userIndex] = "Loading...";
			RankingManager.instance.profileImages[userIndex].sprite = this.rankerProfileSprites[userIndex];
			RankingManager.instance.idTexts[userIndex].text = this.rankerProfileNames[userIndex];
			RankingManager.instance.profileImageLoadingObjs [userIndex].SetActive (true);

			Social.LoadUsers (new string[] { userId }, (IUserProfile[] profile) => {
				if (profile != null && profile.Length > 0) {
					deferred.Resolve(profile);
				}
				else {
					// An empty or null result rejects the promise. The slot keeps its placeholder
					// but is no longer connecting, so the next LoadProfile for it fetches again.
					this.isConnectingProfiles[userIndex] = false;
					deferred.Reject();
				}
			});

			return deferred.Then(obj => {
				// Then passes the profiles as object, so they are cast back here. Only the first
				// profile is used, since only one ID was requested.
				IUserProfile[] value = (IUserProfile[])obj;
				// Each index from 0 to 5 maps to its own coroutine, and an index outside that
				// range starts none. The six coroutine bodies are identical, so a change to one
				// belongs in all six.
				switch (userIndex) {
				case 0 :
					StartCoroutine (CoLoadProfile0 (userIndex, value[0]));
					break;
				case 1 : 
					StartCoroutine (CoLoadProfile1 (userIndex, value[0]));
					break;
				case 2 : 
					StartCoroutine (CoLoadProfile2 (userIndex, value[0]));
					break;
				case 3 : 
					StartCoroutine (CoLoadProfile3 (userIndex, value[0]));
					break;
				case 4 : 
					StartCoroutine (CoLoadProfile4 (userIndex, value[0]));
					break;
				case 5 : 
					StartCoroutine (CoLoadProfile5 (userIndex, value[0]));
					break;
				}
				// Returning obj passes the same profiles on to anything chained after this step.
				return obj;
			}).Fail(() => {
				// A rejected fetch is only logged, and the slot keeps its placeholders.
				Debug.Log ("**promise fail > userindex = " + userIndex + ", user id = " + userId);
			});
		};
		return promise;
	}

	public void LoadMyProfile (string userId)
	{
		Debug.Log ("ProfileLoader > start");
		// A running request or an already stored name ends the call, so after one success the
		// player's own profile is not fetched again.
		if(isConnectingMyProfile == true || myName.Length > 0)
		{
			return;
		}
		isConnectingMyProfile = true;
		Debug.Log ("ProfileLoader > connecting...");

		// An empty or null result, e.g. while offline, clears the flag so that a later call asks
		// again.
		Social.LoadUsers (new string[] { userId }, (IUserProfile[] profile) => {
			if (profile != null && profile.Length > 0) StartCoroutine(CoLoadMyProfile(profile[0]));
			else isConnectingMyProfile = false;});
	}

	IEnumerator CoLoadMyProfile (IUserProfile profile)
	{
		// Waits for the image as the ranking slots do, up to 10 tries of 0.5 s. Without it the
		// name is still set and the default image stays.
		int waitCount = 0;
		while(profile.image == null && waitCount++ < 10)
			yield return new WaitForSeconds (0.5f);

		// The flag clears and the name is stored whether or not an image arrived.
		isConnectingMyProfile = false;
		myName = profile.userName;
		if (profile.image == null) yield break;
		// When no image arrived, this stays true and myProfileImage is left unchanged.
		isDefaultImage = false;
		
		Texture2D profileTexture = profile.image;
		Rect rec = new Rect(0, 0, profileTexture.width, profileTexture.height);
		// The sprite uses the whole texture, and the pivot 0.5, 0.5 centres it.
		myProfileImage = Sprite.Create (profileTexture, rec, new Vector2 (0.5f, 0.5f));
	}

	public void LoadProfile (int userIndex, string userId)
	{
		// A slot that is already loading only shows its loading object again, and no second fetch
		// is queued.
		if (isConnectingProfiles [userIndex]) {
			RankingManager.instance.profileImageLoadingObjs [userIndex].SetActive (true);
		} else if (!isNeedProfiles [userIndex]) {

			// A cached slot is shown at once from its stored name and sprite.
			RankingManager.instance.profileImages [userIndex].sprite = rankerProfileSprites [userIndex];
			RankingManager.instance.idTexts [userIndex].text = rankerProfileNames [userIndex];	
			RankingManager.instance.profileImageLoadingObjs [userIndex].SetActive (false);
				
		} else { 
			// Only queued here. Nothing runs until StartProfilePromise is called.
			promiseList.Add (CreateLoadUsersDeferred (userIndex, userId));	
		}
	}

	public void StartProfilePromise ()
	{
		// An empty queue does nothing. After the queue is copied to an array, the list is replaced
		// rather than cleared, so slots queued later form a new batch.
		if (promiseList.Count > 0) {
			Promise.AllSequentially (promiseList.ToArray ());	
			promiseList = new List<Func<Promise>> ();
		}
	}

	public void WaitRankingBoardProfileImage (int userIndex)
	{
		// Kept until that slot's coroutine finishes. A later call replaces an earlier request that
		// has not fired yet.
		waitUserIndex = userIndex;
	}

	IEnumerator CoLoadProfile0 (int userIndex, IUserProfile profile)
	{
		// Polls for the image every 0.5 s, up to ten times, so about 5 s in all. For example, an
		// image that arrives after the third wait leaves waitCount at 3, which is below 10, so a
		// sprite is built. Reaching 10 keeps the default sprite, but the name is still stored.
		int waitCount = 0;
		while(profile.image == null)
		{
			yield return new WaitForSeconds (0.5f);
			++waitCount;
			if( waitCount == 10 ) {
				break;
			}
		}
		// Clearing both flags makes the next LoadProfile for this slot show the cache instead of
		// fetching again.
		isConnectingProfiles[userIndex] = false;
		isNeedProfiles [userIndex] = false;
		rankerProfileNames[userIndex] = profile.userName;

		if( waitCount < 10 ) {
			Texture2D profileTexture = profile.image;
			Rect rec = new Rect(0, 0, profileTexture.width, profileTexture.height);
			rankerProfileSprites[userIndex] = Sprite.Create(profileTexture, rec, new Vector2(0.5f, 0.5f));
		}

		RankingManager.instance.profileImages[userIndex].sprite = rankerProfileSprites[userIndex];
		RankingManager.instance.idTexts[userIndex].text = rankerProfileNames[userIndex];			
		Debug.Log ("name ==>>>>>>>>>>>>>>> " + rankerProfileNames[userIndex]);
		RankingManager.instance.profileImageLoadingObjs [userIndex].SetActive (false);

		// Passes the sprite, default or loaded, to StaticContainer and the ranking board once,
		// then clears the request.
		if (userIndex == waitUserIndex) {
			waitUserIndex = -1;
			StaticContainer.challengeProfileSprite = rankerProfileSprites [userIndex];
			RankingManager.instance.rankingBoardProfileImage.sprite = StaticContainer.challengeProfileSprite;	
		}
	}

	/// <summary>
	/// Same steps as CoLoadProfile0, for the slot it is started with.
	/// </summary>
	IEnumerator CoLoadProfile1 (int userIndex, IUserProfile profile)
	{
		int waitCount = 0;
		while(profile.image == null)
		{
			yield return new WaitForSeconds (0.5f);
			++waitCount;
			if( waitCount == 10 ) {
				break;
			}
		}
		isConnectingProfiles[userIndex] = false;
		isNeedProfiles [userIndex] = false;
		rankerProfileNames[userIndex] = profile.userName;
		
		if( waitCount < 10 ) {
			Texture2D profileTexture = profile.image;
			Rect rec = new Rect(0, 0, profileTexture.width, profileTexture.height);
			rankerProfileSprites[userIndex] = Sprite.Create(profileTexture, rec, new Vector2(0.5f, 0.5f));
		}
		
		RankingManager.instance.profileImages[userIndex].sprite = rankerProfileSprites[userIndex];
		RankingManager.instance.idTexts[userIndex].text = rankerProfileNames[userIndex];	
		Debug.Log ("name ==>>>>>>>>>>>>>>> " + rankerProfileNames[userIndex]);
		RankingManager.instance.profileImageLoadingObjs [userIndex].SetActive (false);

		if (userIndex == waitUserIndex) {
			waitUserIndex = -1;
			StaticContainer.challengeProfileSprite = rankerProfileSprites [userIndex];
			RankingManager.instance.rankingBoardProfileImage.sprite = StaticContainer.challengeProfileSprite;	
		}
	}

	/// <summary>
	/// Same steps as CoLoadProfile0, for the slot it is started with.
	/// </summary>
	IEnumerator CoLoadProfile2 (int userIndex, IUserProfile profile)
	{
		int waitCount = 0;
		while(profile.image == null)
		{
			yield return new WaitForSeconds (0.5f);
			++waitCount;
			if( waitCount == 10 ) {
				break;
			}
		}
		isConnectingProfiles[userIndex] = false;
		isNeedProfiles [userIndex] = false;
		rankerProfileNames[userIndex] = profile.userName;
		
		if( waitCount < 10 ) {
			Texture2D profileTexture = profile.image;
			Rect rec = new Rect(0, 0, profileTexture.width, profileTexture.height);
			rankerProfileSprites[userIndex] = Sprite.Create(profileTexture, rec, new Vector2(0.5f, 0.5f));
		}
		
		RankingManager.instance.profileImages[userIndex].sprite = rankerProfileSprites[userIndex];
		RankingManager.instance.idTexts[userIndex].text = rankerProfileNames[userIndex];	
		Debug.Log ("name ==>>>>>>>>>>>>>>> " + rankerProfileNames[userIndex]);
		RankingManager.instance.profileImageLoadingObjs [userIndex].SetActive (false);

		if (userIndex == waitUserIndex) {
			waitUserIndex = -1;
			StaticContainer.challengeProfileSprite = rankerProfileSprites [userIndex];
			RankingManager.instance.rankingBoardProfileImage.sprite = StaticContainer.challengeProfileSprite;	
		}
	}

	/// <summary>
	/// Same steps as CoLoadProfile0, for the slot it is started with.
	/// </summary>
	IEnumerator CoLoadProfile3 (int userIndex, IUserProfile profile)
	{
		int waitCount = 0;
		while(profile.image == null)
		{
			yield return new WaitForSeconds (0.5f);
			++waitCount;
			if( waitCount == 10 ) {
				break;
			}
		}
		isConnectingProfiles[userIndex] = false;
		isNeedProfiles [userIndex] = false;
		rankerProfileNames[userIndex] = profile.userName;
		
		if( waitCount < 10 ) {
			Texture2D profileTexture = profile.image;
			Rect rec = new Rect(0, 0, profileTexture.width, profileTexture.height);
			rankerProfileSprites[userIndex] = Sprite.Create(profileTexture, rec, new Vector2(0.5f, 0.5f));
		}
		
		RankingManager.instance.profileImages[userIndex].sprite = rankerProfileSprites[userIndex];
		RankingManager.instance.idTexts[userIndex].text = rankerProfileNames[userIndex];	
		Debug.Log ("name ==>>>>>>>>>>>>>>> " + rankerProfileNames[userIndex]);
		RankingManager.instance.profileImageLoadingObjs [userIndex].SetActive (false);

		if (userIndex == waitUserIndex) {
			waitUserIndex = -1;
			StaticContainer.challengeProfileSprite = rankerProfileSprites [userIndex];
			RankingManager.instance.rankingBoardProfileImage.sprite = StaticContainer.challengeProfileSprite;	
		}
	}

	/// <summary>
	/// Same steps as CoLoadProfile0, for the slot it is started with.
	/// </summary>
	IEnumerator CoLoadProfile4 (int userIndex, IUserProfile profile)
	{
		int waitCount = 0;
		while(profile.image == null)
		{
			yield return new WaitForSeconds (0.5f);
			++waitCount;
			if( waitCount == 10 ) {
				break;
			}
		}
		isConnectingProfiles[userIndex] = false;
		isNeedProfiles [userIndex] = false;
		rankerProfileNames[userIndex] = profile.userName;
		
		if( waitCount < 10 ) {
			Texture2D profileTexture = profile.image;
			Rect rec = new Rect(0, 0, profileTexture.width, profileTexture.height);
			rankerProfileSprites[userIndex] = Sprite.Create(profileTexture, rec, new Vector2(0.5f, 0.5f));
		}
		
		RankingManager.instance.profileImages[userIndex].sprite = rankerProfileSprites[userIndex];
		RankingManager.instance.idTexts[userIndex].text = rankerProfileNames[userIndex];	
		Debug.Log ("name ==>>>>>>>>>>>>>>> " + rankerProfileNames[userIndex]);
		RankingManager.instance.profileImageLoadingObjs [userIndex].SetActive (false);

		if (userIndex == waitUserIndex) {
			waitUserIndex = -1;
			StaticContainer.challengeProfileSprite = rankerProfileSprites [userIndex];
			RankingManager.instance.rankingBoardProfileImage.sprite = StaticContainer.challengeProfileSprite;	
		}
	}

	/// <summary>
	/// Same steps as CoLoadProfile0, for the slot it is started with.
	/// </summary>
	IEnumerator CoLoadProfile5 (int userIndex, IUserProfile profile)
	{
		int waitCount = 0;
		while(profile.image == null)
		{
			yield return new WaitForSeconds (0.5f);
			++waitCount;
			if( waitCount == 10 ) {
				break;
			}
		}
		isConnectingProfiles[userIndex] = false;
		isNeedProfiles [userIndex] = false;
		rankerProfileNames[userIndex] = profile.userName;
		
		if( waitCount < 10 ) {
			Texture2D profileTexture = profile.image;
			Rect rec = new Rect(0, 0, profileTexture.width, profileTexture.height);
			rankerProfileSprites[userIndex] = Sprite.Create(profileTexture, rec, new Vector2(0.5f, 0.5f));
		}
		
		RankingManager.instance.profileImages[userIndex].sprite = rankerProfileSprites[userIndex];
		RankingManager.instance.idTexts[userIndex].text = rankerProfileNames[userIndex];	
		Debug.Log ("name ==>>>>>>>>>>>>>>> " + rankerProfileNames[userIndex]);
		RankingManager.instance.profileImageLoadingObjs [userIndex].SetActive (false);

		// The ranking board is updated only if this slot was the one requested through
		// WaitRankingBoardProfileImage.
		if (userIndex == waitUserIndex) {
			waitUserIndex = -1;
			StaticContainer.challengeProfileSprite = rankerProfileSprites [userIndex];
			RankingManager.instance.rankingBoardProfileImage.sprite = StaticContainer.challengeProfileSprite;	
		}
	}
}
