using UnityEngine;

// 결과창에서 재화가 올라가는 과정을 보여주기 위해 재화가 움직이는 애니매이션 보여주기
// 보여주는 동안 계속 사용할 수 있는 코인 생성

public class CoinAnimManager : MonoBehaviour {

	public static CoinAnimManager _instance;
	public CoinStat[] _coinStats;
	public Transform[] _coinTr;
	
	Vector3 _coinPos = new Vector3( 0f, 1f, 0f );


	// Use this for initialization
	void Awake()
	{
		_instance = this;
	}

	void OnDestroy()
	{
		_instance = null;
	}



	// 코인 애니메이션 재생해주기
	// 사용하지 않는 코인 하나를 해당 위치에서 재생한다.
	public void PlayCoinAnim( float _x )
	{
		for( int i = 0; i < _coinStats.Length ; i++ ){
			if( !_coinStats[i]._isUse ){
				_coinPos.x = _x;
				_coinTr[i].position = _coinPos;
				_coinStats[i].PlayCoinAnim();
				break;
			}
		}
	}
}
