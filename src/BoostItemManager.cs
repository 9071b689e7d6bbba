using UnityEngine;
using UnityEngine.UI;

public class BoostItemManager : MonoBehaviour
{
	// 부스트 구조 정의
	public struct ItemInfo
	{
		private bool isUse;
		private int price; // 가격

		// 가격 초기화해줌
		public void InitItem( int price )
		{
			isUse = false;
			this.price = price;
		}

		// 토글 해줌
		public void ToggleUse( Text coinText, int index )
		{
			const bool OFF = true;
			int coin = 0;
			if( isUse == false ) // off -> on
			{
				coin = int.Parse( coinText.text );
				if( coin < price ){
					return;
				}
				else{
				coin -= price;
					coinText.text = coin.ToString(); // 누르면 가격만큼 재화 내림
				}
				isUse = true;
				for( int i=0; i<( int )E.BOOST_TYPE.MAX; i++ ){
					BoostItemManager.instance.CloseInfoBallonNoSound( i ); // 모든 말풍선 꺼줌
				}
				BoostItemManager.instance.infoImageObjs[ index ].SetActive( false ); 
				BoostItemManager.instance.priceButtonObjs[ index ].SetActive( false );
				BoostItemManager.instance.uncheckButtonObjs[ index ].SetActive( true );
			}
			else if( isUse == OFF )
			{
				coin = int.Parse( coinText.text );
				coin += price;
				coinText.text = coin.ToString(); // 누르면 가격만큼 재화 올림
				isUse = false;
				for( int i=0; i<( int )E.BOOST_TYPE.MAX; i++ ){
					BoostItemManager.instance.CloseInfoBallonNoSound( i ); // 모든 말풍선 꺼줌
				}
				BoostItemManager.instance.infoImageObjs[ index ].SetActive( true );
				BoostItemManager.instance.priceButtonObjs[ index ].SetActive( true );
				BoostItemManager.instance.uncheckButtonObjs[ index ].SetActive( false );
			}
		}

		// 쓰는지 여부 구분 | 1회용으로 사용하는 아이템들은 읽기 전용으로 구분
		public bool IsUse {
			get { return isUse; }
			set { isUse = value; }
		}
	}

	private const int BOOSTITEM_MAX_COUNT = 5;
	public static BoostItemManager instance;
	public Text coinText; // 가진 돈
	public Text shieldCountText; // 방어막 개수
	public GameObject[] infoImageObjs; // 정보 이미지
	public GameObject[] priceButtonObjs; // 가격 버튼
	public GameObject[] uncheckButtonObjs; // 가격 취소 버튼
	public GameObject[] infoBalloonObjs; // 아이템 설명 말풍선
	public GameObject[] boostUIObjs; // 게임중 아이템 켤수있는 버튼
	public GameObject revivalParticleObj; // 부활 파티클

	// 방어막 관련
	public GameObject shieldCountObj;
	public GameObject[] boostEffectObjs; // 미사일, 공강력, 코인, 보너스 이펙트


	[HideInInspector]
	public ItemInfo[] itemInfos; // 아이템 정보
	[HideInInspector]
	public int curshieldCount; // 현재 방어막 개수

	// 게임에서 아이템 관련 UI 다시 그려줌 
	public void SetBoostUI()
	{
		for( int i=0; i<( int )E.BOOST_TYPE.MAX; i++ ){
			if( itemInfos[i].IsUse ){
				boostUIObjs[ i ].SetActive( true );
			}
		}
	}

	// 게임을 실행 중일때 부스터 버튼을 꺼줌
	public void TurnOffBoostUI()
	{
		for( int i=0; i<(int)E.BOOST_TYPE.MAX; i++ ){
			boostUIObjs[ i ].SetActive( false );
		}
	}

	// 사용했던 부스터 종류에 맞게 해당 부스터 UI만 꺼줌
	public void TurnOffBoostUI( E.BOOST_TYPE type )
	{
		boostUIObjs[ ( int )type ].SetActive( false );
	}

	// 재화 반환
	public void RefundCoin()
	{
		PopupManager.instance.ClosePopup();

		// Every item that is on is turned off, which puts its price back in the coin text.
		for( int i=0; i<BOOSTITEM_MAX_COUNT; i++ ){
			if( itemInfos[ i ].IsUse ){
				itemInfos[ i ].ToggleUse( coinText, i );
			}
		}
	}

	// 초기화
	private void Awake()
	{
		instance = this;
		
		itemInfos = new ItemInfo[ BOOSTITEM_MAX_COUNT ];
		// Prices by boost index: 200, 200, 300, 300, 500. The UI arrays must keep this same index
		// order.
		itemInfos[ 0 ].InitItem( 200 );
		itemInfos[ 1 ].InitItem( 200 );
		itemInfos[ 2 ].InitItem( 300 );
		itemInfos[ 3 ].InitItem( 300 );
		itemInfos[ 4 ].InitItem( 500 );
	}

	// 말풍선 꺼줌
	public void CloseInfoBallon( int index )
	{
		SFXManager.instance.SFXPlay( SFXManager.SFXType.ButtonClick );
		infoBalloonObjs[ index ].SetActive( false );
	}

	// 온오프 관련해서 함수 분리해줌
	public void CloseInfoBallonNoSound( int index )
	{
		infoBalloonObjs[ index ].SetActive( false );
	}

	// 말풍선 킴
	public void ShowInfoBallon( int index )
	{
		SFXManager.instance.SFXPlay( SFXManager.SFXType.ButtonClick );
		// 말풍선 토글
		if( infoBalloonObjs[ index ].activeSelf ){
			infoBalloonObjs[ index ].SetActive( false );
			return;
		}

		// Uses the item count, while ToggleUse uses E.BOOST_TYPE.MAX; the balloon array has to
		// cover both.
		for( int i=0; i<BOOSTITEM_MAX_COUNT; i++ ){ // 모든 말풍선 끄고 선택된놈만 킴
			infoBalloonObjs[ i ].SetActive( false );
		}
		infoBalloonObjs[ index ].SetActive( true );
	}

	// 부스터 구별
	public void SetUse( int index )
	{
		SFXManager.instance.SFXPlay( SFXManager.SFXType.ButtonClick );
		itemInfos[ index ].ToggleUse( coinText, index );
	}
	
	// 보스터 이펙트 설정
	public void SetBoostEffect( E.BOOST_TYPE type, bool isActive )
	{
		const bool ACTIVE = true;

		if( isActive == false ){
			boostEffectObjs[ ( int )type ].SetActive( false );
		}else if( isActive == ACTIVE ){ // Active가 true이면 껐다뤠서 이펙트 재생
			boostEffectObjs[ ( int )type ].SetActive( false );
			boostEffectObjs[ ( int )type ].SetActive( true );
		}
	}

	// 현재 방어막 개수 텍스트 출력해줌
	public void SetShieldCountText()
	{
		shieldCountText.text = string.Format( "x{0}", curshieldCount );
	}

	private void OnDestroy()
	{
		instance = null;
	}
}
