using UnityEngine;
using System.Collections;

public class BGMManager : MonoBehaviour
{
	public enum BGMType
	{
		BACE = 0,
		BOSS,
		BOSS_TO_BASE,
		GAMEOVER,
		FIRST_INGAME,
	}

	// 현재 어떤 음악을 재생중인지 저장할 변수
	private enum NowPlayType
	{
		BACE,
		FIRST_INGAME,
		BOSS,
		GAMEOVER,
	};

	public static BGMManager instance;

	public AudioSource audioSource;					// 돌림 용도로 쓰일 오디오 소스
	public AudioSource bossAudioSource;				// 박스 나올때 재는 시간 내에 실행할 오디오 소스
	public AudioSource bossClearSource;				// 골 때리고 끝나는 음악 실행하는 오디오 소스
	public AudioClip baceClip;						// 타이틀, 상점, 배경
	public AudioClip firstIngameClip;				// Ingame(첫지역)
	public AudioClip bossClip;						// Boss
	public AudioClip gameoverClip;					// 게임 오버
	public AudioClip bossClearClip;					// 골때리고 끝나는 클립

	private NowPlayType nowPlayType;				// 현재 재생중인 클립

	private void Awake()
	{
		instance = this;
	}

	// BGM 정지
	public void BGMStop()
	{
		audioSource.Stop();
	}
	
	// BGM 재생
	public void BGMPlay( BGMType type )
	{
		// When sound is off, only the base and first-ingame tracks are still started, at zero
		// volume, so the clip stays assigned and the later checks keep working; boss, boss-to-base
		// and gameover calls are dropped.
		if( UIManager.isSoundOnOff == false && type != BGMType.BACE && type != BGMType.FIRST_INGAME )
			return;

		switch( type )
		{
		case BGMType.BACE:
			if( audioSource.clip != baceClip ){
				Debug.Log( "play bgm - bace" );
				nowPlayType = NowPlayType.BACE;
				audioSource.clip = baceClip;
				audioSource.time = 0f;
				audioSource.loop = true;
				audioSource.Play();
				if( UIManager.isSoundOnOff == false ){
					audioSource.volume = 0f;
				}
			}
			break;
		case BGMType.FIRST_INGAME:
			if( audioSource.clip != firstIngameClip ){
				Debug.Log( "play bgm - ingame" );
				nowPlayType = NowPlayType.FIRST_INGAME;
				audioSource.clip = firstIngameClip;
				audioSource.loop = true;
				audioSource.Play();
				if( UIManager.isSoundOnOff == false ){
					audioSource.volume = 0f;
				}
			}
			break;
		case BGMType.BOSS:
			if( audioSource.clip != bossClip ){
				Debug.Log( "play bgm - boss" );
				nowPlayType = NowPlayType.BOSS;
				bossAudioSource.Stop();
				bossAudioSource.volume = 0f;
				// The boss track starts 24 seconds into its clip, silent, and CoPlayBoss then
				// raises it in steps of 0.1.
				bossAudioSource.time = 24f;
				bossAudioSource.Play();
				StartCoroutine( CoPlayBoss() );
			}
			break;
		case BGMType.BOSS_TO_BASE:
			bossAudioSource.Stop();
			audioSource.clip = baceClip;
			audioSource.volume = .3f;
			// Loop is forced back on here because the gameover case turns it off on the same
			// source.
			audioSource.loop = true;
			audioSource.Play();
			nowPlayType = NowPlayType.BACE;
			StartCoroutine( CoPlayBase() );
			break;
		case BGMType.GAMEOVER:
			if( audioSource.clip != gameoverClip ){
				bossAudioSource.Stop();
				bossClearSource.Stop();
				Debug.Log( "play bgm - gameover" );
				nowPlayType = NowPlayType.GAMEOVER;
				audioSource.clip = gameoverClip;
				audioSource.volume = 1f;
				audioSource.loop = false;
				audioSource.Play();
			}
			break;
		}
	}

	// Base로 넘어갈 때 실행하는 BGM 코루틴으로 골때리고 끝나는 음악을 실행 한 후 base 음악 실행
	private IEnumerator CoPlayBase()
	{
		// If another track took over before this coroutine ran, the base track is stopped and the
		// fade-in is skipped.
		if( nowPlayType != NowPlayType.BACE ){
			audioSource.Stop();
			yield break;
		}
		bossClearSource.Play();
		// The base track stays at 0.3 volume until the clear clip has played 4 seconds, then
		// climbs by 0.1 every 0.2 seconds to 1.
		while( bossClearSource.time < 4f ){
			yield return new WaitForSeconds( 0.1f );
		}
		while( audioSource.volume < 1f ){
			audioSource.volume += 0.1f;
			yield return new WaitForSeconds( 0.2f );
		}
	}

	// Boss로 넘어갈 때 실행하는 BGM 코루틴으로 점점 이전 음악이 꺼지고 Boss 음악을 재생
	private IEnumerator CoPlayBoss()
	{
		// Each pass moves 0.1 of volume from the base source to the boss source, then restarts
		// itself after 0.2 seconds.
		if( nowPlayType != NowPlayType.BOSS ){
			bossAudioSource.Stop();
			yield break;
		}
		audioSource.volume -= .1f;
		bossAudioSource.volume += .1f;
		// The exact float comparison with 1 ends the crossfade and stops the base source; the loop
		// keeps restarting while the test fails.
		if( bossAudioSource.volume == 1 ){
			audioSource.Stop();
			yield break;
		}
		yield return new WaitForSeconds( 0.2f );
		StartCoroutine( CoPlayBoss() );
	}

	private void OnDestroy()
	{
		instance = null;
	}
}
