/*
 * Attaches a chosen ball's trail effects to the ball and switches them on and off by the
 * perfect-kick count. SetBallEffect or InitBallEffect parents the small, medium and large objects
 * at curEffectIndex to ballTr at localPoses of that index. Shoot then turns on one size and
 * records the count, and Hit reads that record to turn the same size off. Index 0 skips all
 * reparenting.
 */
using UnityEngine;

public class BallEffectManager : MonoBehaviour
{
	public static BallEffectManager instance;
	public Transform ballTr;
	public GameObject[] smallEffectObjs;
	public GameObject[] mediumEffectObjs;
	public GameObject[] largeEffectObjs;
	public Vector3[] localPoses;
	
	/// <summary>
	/// Shared index into all three effect arrays, localPoses and the sound offset; InitBallEffect
	/// leaves it at its old value when given 0.
	/// </summary>
	private int curEffectIndex;
	/// <summary>
	/// Count from the last Shoot, kept so Hit turns off the size that Shoot turned on.
	/// </summary>
	private int tempPerfect;

	private void Awake()
	{
		instance = this;
	}

	public void InitBallEffect( int index )
	{
		if( index == 0 )
			return;

		curEffectIndex = index;
		smallEffectObjs[ curEffectIndex ].transform.parent = ballTr;
		smallEffectObjs[ curEffectIndex ].transform.localPosition = localPoses[ curEffectIndex ];
		mediumEffectObjs[ curEffectIndex ].transform.parent = ballTr;
		mediumEffectObjs[ curEffectIndex ].transform.localPosition = localPoses[ curEffectIndex ];
		largeEffectObjs[ curEffectIndex ].transform.parent = ballTr;
		largeEffectObjs[ curEffectIndex ].transform.localPosition = localPoses[ curEffectIndex ];
	}

	public void SetBallEffect( int index )
	{
		// Returns the old effect objects to this manager before switching, so they stop following
		// the ball.
		if( curEffectIndex != 0 ){
			smallEffectObjs[ curEffectIndex ].transform.parent = transform;
			mediumEffectObjs[ curEffectIndex ].transform.parent = transform;
			largeEffectObjs[ curEffectIndex ].transform.parent = transform;
		}
		curEffectIndex = index;

		if( index == 0 )
			return;

		smallEffectObjs[ curEffectIndex ].transform.parent = ballTr;
		smallEffectObjs[ curEffectIndex ].transform.localPosition = localPoses[ curEffectIndex ];
		mediumEffectObjs[ curEffectIndex ].transform.parent = ballTr;
		mediumEffectObjs[ curEffectIndex ].transform.localPosition = localPoses[ curEffectIndex ];
		largeEffectObjs[ curEffectIndex ].transform.parent = ballTr;
		largeEffectObjs[ curEffectIndex ].transform.localPosition = localPoses[ curEffectIndex ];
	}

	public void Shoot( int perfectCount )
	{
		tempPerfect = perfectCount;
		// The sound is picked by offsetting BallEffect1 by the effect index.
		if( perfectCount >= 3 ){
			SFXManager.instance.SFXPlay( SFXManager.SFXType.BallEffect1 + curEffectIndex );
		}
		// Sizes are 3 to 5 small, 6 to 8 medium, and 9 and up large; a count of 7 fails the first
		// test and shows the medium object.
		if( perfectCount >= 9 ){
			largeEffectObjs[ curEffectIndex ].SetActive( true );
		}
		else if( perfectCount >= 6 ){
			mediumEffectObjs[ curEffectIndex ].SetActive( true );
		}
		else if( perfectCount >= 3 ){
			smallEffectObjs[ curEffectIndex ].SetActive( true );
		}
	}

	public void Hit( float enemyPosX )
	{
		if( tempPerfect >= 9 ){
			largeEffectObjs[ curEffectIndex ].SetActive( false );
		}
		else if( tempPerfect >= 6 ){
			mediumEffectObjs[ curEffectIndex ].SetActive( false );
		}
		else if( tempPerfect >= 3 ){
			smallEffectObjs[ curEffectIndex ].SetActive( false );
		}else{
			// Under 3 nothing was shown, so all three sizes are switched off.
			smallEffectObjs[ curEffectIndex ].SetActive( false );
			mediumEffectObjs[ curEffectIndex ].SetActive( false );
			largeEffectObjs[ curEffectIndex ].SetActive( false );
		}		
	}

	private void OnDestroy()
	{
		instance = null;
	}
}
