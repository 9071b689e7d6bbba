/*
 * Handles the ball hitting an enemy: it gives coins, plays the hit animation, sound and particles,
 * clears tManager.isShoot, and throws the ball back along a gravity arc. OnTriggerEnter2D handles
 * regular enemies and passes boss hits to BossHit, which picks the return height from whether the
 * boss died. Both paths pick a height band, replace its y with a kick-judge value, and take a
 * flight time from the ball's x band. CalculateInverseTrajectoryVelocity turns these into the
 * Rigidbody2D velocity.
 */
using UnityEngine;

public class BallManager : MonoBehaviour {

	public static BallManager instance;

	public enum ParticleType
	{
		ElectricityBall,
		EnemyHit,
	}

	public enum ReturnHeightType
	{
		Top,
		Middle,
		Bottom,
	}

	public TouchManager tManager;
	public Animator bAnimator;
	public Rigidbody2D bRigidbody;
	public ParticleSystem elecParticle;
	public ParticleSystem hitParticle;

	public SpriteRenderer spriteRenderer;
	public Sprite[] shootSprites;
	public Sprite[] idleSprites;

	public GameObject silhouetteObject;

	public float ballSpeedMin;
	public float ballSpeedMax;
	public float area1Speed;
	public float area2Speed;
	public float area3Speed;
	public float area4Speed;
	public float area5Speed;

	/// <summary>
	/// Landing target of the return arc; only y is changed on hits, and x stays fixed.
	/// </summary>
	private Vector3 perfectPos = new Vector3( -4.74f, -3.8f, 0f );
	private Vector3 silhouetteLocalPos = new Vector3( 0.2f, 0f, 0f );
	/// <summary>
	/// Height band of the last return, set together with perfectPos on each hit.
	/// </summary>
	public ReturnHeightType returnHeightType;

	private void Awake()
	{
		instance = this;
	}
	
	// Update is called once per frame
	void Update ()
	{
		// 공 회전 제어
		transform.eulerAngles = Vector3.zero;
	}

	// 적과 충돌시 처리
	void OnTriggerEnter2D( Collider2D col )
	{
		if( col.CompareTag("Enemy") )
		{
			GameManager.instance.GetCoin( 1 );
			CoinAnimManager._instance.PlayCoinAnim( col.transform.position.x );

			// 적군 치는 애니메이션
			bAnimator.enabled = true;
			bAnimator.Play( "Idle" );
			bAnimator.SetTrigger( "FastSpin" );
			
			// 터치 금지
			tManager.isShoot = false;

			// 칠때는 남아있다가 다시 그릴ㄷ 때 사라짐
			if( ShopManager.instance.curBall == (int)E.BALL_TYPE.BASIC ){
				// The basic ball uses TouchManager's hit effect; other balls use
				// BallEffectManager, which turns off the size lit at the shot.
				tManager.SetHitBallEffect( transform.position.x );
			}else{
				BallEffectManager.instance.Hit( transform.position.x );
			}

			// Boss hits get their own height and landing logic, and EnemyFly is called only when
			// the boss dies.
			if( GameManager.instance.isBossAppear ){
				BossHit( col.GetComponent<EnemyStat>() );
				return;
			}

			// The integer Range excludes its max, so temp is 1, 2 or 3 with equal odds.
			int temp = Random.Range( 1, 4 ); // 1이상, 4미만
			switch( temp ){
			case 1:
				perfectPos.y = -0.5f;
				silhouetteLocalPos.y = 1.3f;

				// The y set just above is replaced here: a PERFECT kick draws a random y between
				// -2 and -0.5, and any other kick gets a fixed y for the band; silhouetteLocalPos
				// and returnHeightType keep the case's values.
				if( tManager.kickJudge == TouchManager.KickJudge.PERFECT ){
					perfectPos.y = Random.Range( -0.5f, -2f );
				}else{
					perfectPos.y = -2.5f;
				}
				
				returnHeightType = ReturnHeightType.Top;

				break;
			case 2:
				perfectPos.y = -2f;
				silhouetteLocalPos.y = 0.5f;

				if( tManager.kickJudge == TouchManager.KickJudge.PERFECT ){
					perfectPos.y = Random.Range( -0.5f, -2f );
				}else{
					perfectPos.y = -3.3f;
				}
				
				returnHeightType = ReturnHeightType.Middle;

				break;
			case 3:
				perfectPos.y = -3.8f;
				silhouetteLocalPos.y = 0f;

				if( tManager.kickJudge == TouchManager.KickJudge.PERFECT ){
					perfectPos.y = Random.Range( -0.5f, -2f );
				}else{
					perfectPos.y = -3.8f;
				}
				
				returnHeightType = ReturnHeightType.Bottom;

				break;
			}
			
			// Speed is passed as the arrival time, so a larger value gives a longer, slower arc.
			float speed = 0f;			
			float posX = transform.position.x;

			// The ball's x picks the time; x = 3.0 fails the tests for below 0 and below 2.2,
			// passes below 4.4, and gets area3Speed.
			if( posX < 0f ){
				speed = area1Speed;
			}else if( posX < 2.2f ){
				speed = area2Speed;
			}else if( posX < 4.4f ){
				speed = area3Speed;
			}else if( posX < 6.6f ){
				speed = area4Speed;
			}else{
				speed = area5Speed;
			}
			
			// 적군 때릴때 스프라이트 변경
			spriteRenderer.sprite = idleSprites[ ShopManager.instance.curBall ];

			// 적군을 맞춘 방향으로 날아가게 함
			bRigidbody.velocity = CalculateInverseTrajectoryVelocity( transform.position, perfectPos, new Vector2(0f, -10f), speed );

			// Gravity is turned on so the ball follows the arc the velocity was solved for.
			bRigidbody.gravityScale = 1;

			// 적군 대가리 맞추는 이팩트
			PlayParticle( ParticleType.EnemyHit );
			SFXManager.instance.SFXPlay( SFXManager.SFXType.EnemyHit );
			col.GetComponent<EnemyStat>().EnemyFly();
		}
	}

	// 보스 맞췄을 때 처리해주는 인터페이스
	public void BossHit( EnemyStat enemyStat )
	{
		// A killed boss gives 5 coins on top of the 1 from OnTriggerEnter2D and always returns in
		// the Bottom band.
		bool isDead = enemyStat.BossHpDecrease();
		if( isDead ){
			GameManager.instance.GetCoin( 5 );
			enemyStat.EnemyFly();
			perfectPos.y = -3.8f;
			silhouetteLocalPos.y = 0f;
			
			if( tManager.kickJudge == TouchManager.KickJudge.PERFECT ){
				perfectPos.y = Random.Range( -0.5f, -2f );
			}else{
				perfectPos.y = -3.8f;
			}
			
			returnHeightType = ReturnHeightType.Bottom;
		}else{
			int temp = Random.Range( 1, 4 ); // 1이상, 4미만
			switch( temp ){
			case 1:
				perfectPos.y = -0.5f;
				silhouetteLocalPos.y = 1.3f;
				
				if( tManager.kickJudge == TouchManager.KickJudge.PERFECT ){
					perfectPos.y = Random.Range( -0.5f, -2f );
				}else{
					perfectPos.y = -2.5f;
				}
				
				returnHeightType = ReturnHeightType.Top;
				
				break;
			case 2:
				perfectPos.y = -2f;
				silhouetteLocalPos.y = 0.5f;
				
				if( tManager.kickJudge == TouchManager.KickJudge.PERFECT ){
					perfectPos.y = Random.Range( -0.5f, -2f );
				}else{
					perfectPos.y = -3.3f;
				}
				
				returnHeightType = ReturnHeightType.Middle;
				
				break;
			case 3:
				perfectPos.y = -3.8f;
				silhouetteLocalPos.y = 0f;
				
				if( tManager.kickJudge == TouchManager.KickJudge.PERFECT ){
					perfectPos.y = Random.Range( -0.5f, -2f );
				}else{
					perfectPos.y = -3.8f;
				}
				
				returnHeightType = ReturnHeightType.Bottom;
				
				break;
			}
			// Only a surviving boss gets BossHit; a dead one got EnemyFly above.
			enemyStat.BossHit();
		}
		
		float speed = Random.Range( ballSpeedMin, ballSpeedMax );
		float posX = transform.position.x;
		if( posX < 0f ){
			speed = area1Speed;
		}else if( posX < 2.2f ){
			speed = area2Speed;
		}else if( posX < 4.4f ){
			speed = area3Speed;
		}else if( posX < 6.6f ){
			speed = area4Speed;
		}else{
			speed = area5Speed;
		}
		
		// 적군 때릴때 스프라이트 변경
		spriteRenderer.sprite = idleSprites[ ShopManager.instance.curBall ];
		
		// 적군을 맞춘 방향으로 날아가게 함
		bRigidbody.velocity = CalculateInverseTrajectoryVelocity( transform.position, perfectPos, new Vector2(0f, -10f), speed );
		
		bRigidbody.gravityScale = 1;
		
		// 적군 대가리 맞추는 이팩트
		PlayParticle( ParticleType.EnemyHit );
		SFXManager.instance.SFXPlay( SFXManager.SFXType.EnemyHit );
	}
	
	// 날아가는 값 계산해주기 마지막 arrivalTime이 커질수록, 나눠 지기 때문에 적은 값을 가지게 됨
	public Vector2 CalculateInverseTrajectoryVelocity(Vector3 initialPosition, Vector3 terminalPosition, Vector2 gravity, float arrivalTime)
	{
		// 시간은 fixedtime보다 작을수가 없으니, 만약 작은 값이면 fixedTimedelta 값으로 초기화
		if(arrivalTime < Time.fixedDeltaTime)
		{
			// Clamping to one physics step keeps the division below from using a zero or negative
			// time.
			arrivalTime = Time.fixedDeltaTime;
		}
		
		Vector2 deltaPosition = terminalPosition - initialPosition;
		// Solves d = v·t + ½·g·t² for v; with d = (-4, 2), t = 1 and g = (0, -10), v = (-4, 2) -
		// (0, -5) = (-4, 7).
		Vector2 initialVelocity = deltaPosition/arrivalTime - 0.5f * gravity * arrivalTime;
		
		return initialVelocity;
	}

	// 파티클 실행
	public void PlayParticle( ParticleType pType )
	{
		switch( pType )
		{
		case ParticleType.ElectricityBall:
			// Passing true also plays the child particle systems.
			elecParticle.Play( true );
			break;
		case ParticleType.EnemyHit:
			hitParticle.Play( true );
			break;
		}
	}

	private void OnDestroy()
	{
		instance = null;
	}
}
