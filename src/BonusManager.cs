using UnityEngine;

public class BonusManager : MonoBehaviour {

	public BonusStat[] bonusStats;

	// 보너스 개수 받아오는 메서드
	// 비활성화 보너스 효과 활성화 해줌
	public void GetBonus( int bonus )
	{
		for( int i=0; i<bonusStats.Length; i++ ){
			if( bonusStats[ i ].isUse == false ){
				bonusStats[ i ].ShowBonus( bonus ); // 보너스 등장
				break;
			}
		}
	}
}
