/*
 * Shows a storage-permission screen before the Logo scene, only on Android API level 23 and above
 * and only until the player has once moved on. Otherwise Awake loads Logo at once. The intro is a
 * chain of callbacks: the white overlay fades out, the player runs to x = -4.81 over 1.5 seconds
 * and switches to Idle, and 1.5 seconds later the board popup opens. The play button, a granted
 * request and a granted settings check all go through CoGoToLogoScene, which clears the first-run
 * flag.
 */
using System.Collections;
using DG.Tweening;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

public class MarshmallowManager : MonoBehaviour {
  
  public static MarshmallowManager instance;

  public Transform playerTr;

  public Animator playerAnimator;

  public Image whiteImage;

  public GameObject boardPopupObj;
  public GameObject warningPopupObj;

  public AudioSource sfxAudioSource;
  public AudioSource bgmAudioSource;

  public AudioClip buttonClickAudioClip;
  public AudioClip openPopupAudioClip;

  #region LIFE_CYCLE
  void Awake () {

    Everyplay.Initialize ();

    instance = this;

    string versionString = SystemInfo.operatingSystem;
    int apiStartIndex = versionString.IndexOf ("API-");
    // Reads the two characters after "API-" as the level, so an operating system string containing
    // "API-23" gives 23.
    int apiVersionInt = int.Parse (versionString.Substring (apiStartIndex + 4, 2));

    Debug.Log ("android API Version : " + apiVersionInt);

    string firstCheck = PlayerPrefs.GetString ("FIRST_MARSHMALLOW_CHECK", "TRUE");

    // The flag defaults to "TRUE" and only CoGoToLogoScene writes "FALSE", so after moving on once
    // later launches go straight to Logo.
    if (apiVersionInt >= 23 && firstCheck == "TRUE") {

      DOTween.ToAlpha (() => whiteImage.color, x => whiteImage.color = x, 0f, 1f).OnComplete (ToAlphaCompleteCallback);
    }
    else {

      SceneManager.LoadScene ("Logo");
    }
  }
  #endregion

  #region PUBLIC_METHOD
  public void RequestPermissionButton () {

    sfxAudioSource.PlayOneShot (buttonClickAudioClip);

    // Granting leads to the Logo scene through AllowPermissionCallback. Denying opens the warning
    // popup, so the player can try again or open the settings.
    MacaronPermission.RequestPremission (MacaronPermission.AndroidPermission.WRITE_EXTERNAL_STORAGE, AllowPermissionCallback, DenyPermissionCallback);
  }

  public void RequestDetailSettings () {

    sfxAudioSource.PlayOneShot (buttonClickAudioClip);

    MacaronPermission.RequestDetailSettings ();
  }

  /// <summary>
  /// Checks the permission again after a return from settings. If it is still not granted, nothing
  /// happens and the current popup stays.
  /// </summary>
  public void DetailSettingCallback () {

    bool isAllow = MacaronPermission.IsPermitted (MacaronPermission.AndroidPermission.WRITE_EXTERNAL_STORAGE);

    if (isAllow) {

      StartCoroutine (CoGoToLogoScene ());
    }
  }

  public void PlayGameButton () {

    sfxAudioSource.PlayOneShot (buttonClickAudioClip);

    StartCoroutine (CoGoToLogoScene ());
  }
  #endregion

  #region PRIVATE_METHOD
  void AllowPermissionCallback () {

    StartCoroutine (CoGoToLogoScene ());
  }

  void DenyPermissionCallback () {

    sfxAudioSource.PlayOneShot (openPopupAudioClip);

    warningPopupObj.SetActive (true);
  }

  void ToAlphaCompleteCallback () {

    whiteImage.gameObject.SetActive (false);

    playerTr.DOMoveX (-4.81f, 1.5f).SetEase (Ease.Linear).OnComplete (PlayerRunCompleteCallback);
  }

  void PlayerRunCompleteCallback () {
    
    playerAnimator.Play ("Idle", -1, 0);

    StartCoroutine (CoBoardPopupOpen ());
  }

  IEnumerator CoBoardPopupOpen () {

    yield return new WaitForSeconds (1.5f);

    boardPopupObj.SetActive (true);

    sfxAudioSource.PlayOneShot (openPopupAudioClip);
  }
  #endregion
  
  void OnDestroy () {
    
    instance = null;
  }

  /// <summary>
  /// The 1.3 second wait lets the one-second fade to white and the music fade finish before the
  /// scene changes. WaitForSeconds counts scaled time.
  /// </summary>
  IEnumerator CoGoToLogoScene () {

    PlayerPrefs.SetString ("FIRST_MARSHMALLOW_CHECK", "FALSE");

    whiteImage.gameObject.SetActive (true);

    DOTween.ToAlpha (() => whiteImage.color, x => whiteImage.color = x, 1f, 1f);

    bgmAudioSource.DOFade (0f, 1f);

    yield return new WaitForSeconds (1.3f);

    SceneManager.LoadScene ("Logo");
  }
}
