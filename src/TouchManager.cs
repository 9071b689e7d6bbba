/*
 * Drives the tap-to-kick loop: each tap is judged from the isPerfect, isGoodEarly, isGoodLate and
 * isMiss flags, scored, and turned into either a fast shot (when enemies remain) or a slower
 * dribble kick. StartGame applies boosts and fires the opening kick, while Update keeps the
 * kick-zone sprite on the ball's height and sizes, fades and spins it by distance. A miss from
 * BallTouch or a stumble from SetStumble goes to CoRevivalCheck. That coroutine either revives at
 * once, ends the game, or pauses time and opens a continue popup whose buttons call
 * GoContinueByAd, GoContinueByCoin or GiveUpContinue. perfectCount is shared by the scoring, combo
 * display and the ball-effect tiers at 5, 10, 15 and 20. Time.timeScale is set to 0 during revival
 * and restored by the next accepted tap through isTimeScaleReturn and returnTimeScale.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System.Text;
using UnityEngine.UI;

/// <summary>
/// Awake publishes the instance as a static singleton and OnDestroy clears it, so other scripts can
/// reach this component only while it is alive.
/// </summary>
public class TouchManager : MonoBehaviour {
    //볼터치용 싱글톤
    public static TouchManager instance;

    /// <summary>
    /// Set by BallTouch just before Shoot is called; Shoot and ShootToBoss read it to choose the
    /// horizontal kick speed.
    /// </summary>
    public KickJudge kickJudge;
    public Camera cam; //상대적인 위치를 구하기 위한 카메라 컴포넌트

    //전방판정구역 트랜스폼 배열
    public Transform frontGoodArea;
    /// <summary>
    /// StartGame moves frontGoodArea and these three transforms to fixed local positions when the
    /// OVERHEAD special costume is worn, and nothing in this class moves them back.
    /// </summary>
    public Transform frontMissArea;
    public Transform frontResetArea;

    public Transform backMissArea;

    public BallManager bManager; //볼메니져 
    public ComboManager comboManager; //콤보메니져
    public DirectionManager directionManager;
    public Animator bAnimator; // 볼애니매이터
    public Rigidbody2D bRigidbody; // 볼리지드바디
    public BoxCollider2D bBox; // 볼박스 콜라이더

    public PlayerManager pManager; // 플레이어매니져
    public Animator pAnimator; // 플레이어 애니매이터

    public Animator recAnimator; // 녹수 애니매이터
    public Animator pauseButtonAnimator;    // 퍼즈버튼 애니매이터
    public Animation bgAnimation; // 백그라운드 애니메이션
    public Animation bgStartAnimation; // 게임시작시 백그라운드 애니메이션

    public GameObject dustObj;

    public GameObject touchToContinueObj;
    /// <summary>
    /// Activated by CoRevivalCheck when the saved coin total is below needCoin; this class never
    /// deactivates it.
    /// </summary>
    public GameObject blockCoinInContinuePopupObj; //  코인팝업이 열리기 전에 remainCoin에 따른 막힌 코인 꺼놨다가 표시
    public Text blockCoinInContinuePopupText;

    public Animator dustAnimator;

    public GameObject BallTouchObj;

    /// <summary>
    /// BallTouch checks these in the order perfect, then good (early or late), then miss, and only
    /// the first true case runs. This class never writes isMiss, isGoodEarly or isGoodLate; it only
    /// sets isPerfect to true, on the shield, revival and continue paths.
    /// </summary>
    public bool isMiss;
    public bool isGoodEarly;
    public bool isGoodLate;
    public bool isPerfect;

    // - 스프라이트 관련
    public GameObject kickArea;
    public Transform kickAreaSpriteTr;
    public SpriteRenderer kickAreaSprite;
    public SpriteRenderer kickAreaCircleSprite;
    private Vector3 perfectPos = new Vector3(-4.74f, -3.8f, 0); //키커 위치,애니매이션에 영향을 받지 않음
    /// <summary>
    /// Reused buffer for the kicker's position. Before each kick x is forced to -5.5 and y is set
    /// to the ball's y but never below -3.1. The z of -1 is never changed.
    /// </summary>
    private Vector3 playerPos = new Vector3(-6f, -3.1f, -1); //플레이어 위치
    /// <summary>
    /// Only x is changed, in SetHitBallEffect, so the thunder animation stays at local y and z of
    /// 0.
    /// </summary>
    private Vector3 thunderPos = new Vector3(0, 0, 0); //썬더 연출용 위치

    //새볼에 파생효과를 주기위한 오브젝트들
    public GameObject fireBallObj;
    public GameObject birdBallObj;
    public GameObject windBallObj;
    public GameObject hurricaneObj;
    public GameObject thunderBallObj;
    public Animation thunderAnim;

    public GameObject slashBallObj;
    public Animation slashAnim;
    private Color fireColor = new Color(0.9f, 0.4f, 0.4f, 1);
    private Color windColor = new Color(0.4f, 0.8f, 0.9f, 1);
    private Color thunderColor = new Color(0.8f, 0.8f, 0.5f, 1);

    /// <summary>
    /// Gate for BallTouch. Every launch (opening kick, dribble, shot) clears it, and this class
    /// sets it true only on the revival-boost and continue paths.
    /// </summary>
    public bool isCanTouch;
    /// <summary>
    /// Set true on every successful kick; nothing in this class resets it.
    /// </summary>
    public bool isSucessKick;
    public bool isShoot;

    //슈팅할때 퍼펙트 횟수 체크
    public int perfectCount;
    /// <summary>
    /// Highest perfectCount reached, kept by PerfectPlus and compared there against the saved best.
    /// </summary>
    public int maxPerfectCount;

    // 스트링 빌더
    private StringBuilder sb;

    /// <summary>
    /// Set once by StartGame and read through GetIsGameStart.
    /// </summary>
    private bool isGameStart;
    /// <summary>
    /// Set by both game-over paths before the final animation plays. The IsGameEnd property exposes
    /// it for reading and writing.
    /// </summary>
    private bool isGameEnd; // 게임오버 조건 미리체크(게임게임 실제 오버는 애니메이션 이벤트에서)

    // 게임 중 사용하는 연산 피하기 위한 임시 벡터
    private Vector3 tempPos = Vector3.zero;
    // 게임 중 사용하는 연산 피하기 위한 임시 벡터 (마우스 포지션용)
    private Vector3 mousePos = Vector3.zero;

    public bool isAutoMode; // 자동모드 토글
    public bool isTutorial; // 튜토리얼인지 게임시작때 판별
    /// <summary>
    /// Armed when play resumes after a revival while Time.timeScale is still 0. The next accepted
    /// BallTouch puts back returnTimeScale, which was stored just before the pause in
    /// CoRevivalCheck.
    /// </summary>
    private bool isTimeScaleReturn; // 타임스케일 1로 만드는 트리거
    private float returnTimeScale; // 타임스케일 1로 만드는 변수

    //초기화 시켜줘야 하는 값들
    private float degree = 360;

    /// <summary>
    /// Holds "Miss" or "Stumble" from CoRevivalCheck. It is used as a player animator state name by
    /// itself or with "Break" or "Die" appended. CoGiveUpContinue relies on it still holding the
    /// value from the revival check that opened the popup.
    /// </summary>
    private string trigger = string.Empty;

    static Dictionary<string, int> pt;
    static Dictionary<string, int> pu;

    //실루엣 색 (코인에 따른 실루엣 색 바꾸기 용도)
    public float silhouetteColor;

    // 복구 시 필요한 코인 갯수
    private int needCoin;

    /// <summary>
    /// Assigning here, rather than in Start, makes the singleton available before other objects'
    /// Start methods run.
    /// </summary>
    void Awake() {
        instance = this;
    }

    /// <summary>
    /// tempPos starts as the kick area's scene position. Update later overwrites only its y, so the
    /// zone keeps its x and z and only follows the ball vertically.
    /// </summary>
    void Start() {
        // 스트링빌더 인스턴스 할당
        sb = new StringBuilder();
        // 터치존 건드리지 않는 피버타임 조성
        tempPos = kickArea.transform.position;
    }

    /// <summary>
    /// Starts a run. The popup and ranking button close, the displayed coin text is saved, the
    /// boosts are applied, the UI is hidden, and the opening kick uses the same launch as a perfect
    /// dribble.
    /// </summary>
    public void StartGame() {
        PopupManager.instance.ClosePopup();
        RankingManager.instance.HideRankingButton();

        // The coin value is saved from the text currently shown rather than from a number field.
        DataIOUtil.SetSaveData(E.SAVEDATA_TYPE.COIN, BoostItemManager.instance.coinText.text);

        if (BoostItemManager.instance.itemInfos[(int)E.BOOST_TYPE.START_COMBO].IsUse) {
            BoostItemManager.instance.itemInfos[(int)E.BOOST_TYPE.START_COMBO].IsUse = false;
            
            // The start-combo boost is consumed here. With perfectCount at 10, the first perfect
            // tap raises it to 11, so that first shot already gets the FIRE effect in Shoot.
            perfectCount = 10;
            BoostItemManager.instance.SetBoostEffect(E.BOOST_TYPE.START_COMBO, true);
            SFXManager.instance.SFXPlay(SFXManager.SFXType.BoostActive);
        }
        if (BoostItemManager.instance.itemInfos[(int)E.BOOST_TYPE.PERFECT_SHIELD].IsUse) {
            // Sets three shield charges. IsUse stays true, and BallTouch spends one charge per
            // rescued tap until it reaches 0.
            BoostItemManager.instance.curshieldCount = 3;
            BoostItemManager.instance.shieldCountObj.SetActive(true);
        }
        BoostItemManager.instance.SetBoostUI();
        UIManager.instance.SetoffCostumeButton();

        if (UIManager.isEveryPlayOnOff) {
            // 녹화시작
            recAnimator.SetTrigger("RecordOn");
            EveryPlayManager.instance.StartEveryPlay();
        }
        //메뉴 닫기
        UIManager.instance.CloseExpandMenu();

        BallTouchObj.SetActive(true);
        UIManager.instance.SetStartButtonInteractable(false);
        UIManager.instance.UIOff();
        UIManager.isFirstStart = false;
        isGameStart = true;

        //최초 슈팅 연출
        // Ready > Shoot > Pass
        bAnimator.SetTrigger("Perfect");
        // Opening launch is (6, 5) with friction 0.4. Because sharedMaterial is the material asset
        // itself, the friction change reaches every collider that uses it; the collider is toggled
        // off and on so the new value is taken up.
        bRigidbody.velocity = new Vector2(6f, 5.0f);
        bBox.sharedMaterial.friction = 0.4f;
        bBox.enabled = false;
        bBox.enabled = true;
        // After half a second the ball starts being checked so it can be rolled back toward the
        // kicker once it slows down.
        StartCoroutine(CoCheckBallVelocityZero(0.5f));
        pAnimator.Play("Shoot", -1, 0);
        bgAnimation.Play();
        bgStartAnimation.Play();

        // Taps are ignored until some later code or a revival re-enables isCanTouch.
        isCanTouch = false;
        // 적 시작시키기 - 
        EnemyManager.instance.StartStage();
        pauseButtonAnimator.Play("Down", -1, 0);

        //의상별 연출 처리
        if (ShopManager.instance.curCostume == (int)E.COSTUME_TYPE.SUPER_SAIYAN && ShopManager.instance.costumeType == ShopManager.COSTUME_TYPE.SPECIAL) {
            PlayerManager.instance.superSaiyanEnergyObj.SetActive(true);
        }
        if (ShopManager.instance.curCostume == (int)E.COSTUME_TYPE.OVERHEAD && ShopManager.instance.costumeType == ShopManager.COSTUME_TYPE.SPECIAL) {
            // The overhead costume pushes the good, miss and reset zones further right and the
            // back miss zone further left.
            frontGoodArea.localPosition = new Vector3(0.38f, 0, 0);
            frontMissArea.localPosition = new Vector3(1.096f, 0, 0);
            frontResetArea.localPosition = new Vector3(1.62f, 0.18f, 0);
            backMissArea.localPosition = new Vector3(-2.12f, 0, 0);
        }
    }

    /// <summary>
    /// Runs every frame, even before StartGame. It keeps the kick zone at the ball's height, sets
    /// the silhouette alpha, and turns the ball's horizontal distance into scale and alpha.
    /// </summary>
    void Update() {
        tempPos.y = bManager.transform.position.y; //크기만 키우는 거니깐, 볼 y 좌표만 받아옴
        kickArea.transform.position = tempPos; // 히트존 오브젝트위치 벡터3 -> 벡터3
        kickAreaCircleSprite.color = new Color(silhouetteColor, silhouetteColor, silhouetteColor, 0.17f); //실루엣 색 반영
        // Positive when the ball is to the right of the zone, negative when it is to the left.
        float _distance = bManager.transform.position.x - tempPos.x; //히트존 오브젝트 위치와, 볼위치를 빼서 거리를 구함
        //1을 더해주는 이유는 살짝커지게 하기 위함.
        //5f로 제한을건(if조건) 이유 :  볼과 히트존오브젝트 위치생각해보면 거리는 최대 5까지감. 
        //슈팅하면 볼이 확 뒤로가고 남은 움직이는 거리가 5보다줄어서 5보다 커지질않아 히트존 오브젝트가 커짐
        if (_distance < 5) {
            // For example, at distance 0 the scale is 1 and alpha 0.5, and at distance 4 the scale
            // is 1.56 and alpha 0.34. At distance -2 the scale is 0.72 and alpha 0.58, so the
            // sprite shrinks and brightens as the ball passes left of the zone.
            float _scale = _distance * 0.14f + 1;
            kickAreaSpriteTr.localScale = new Vector3(_scale, _scale, 1);
            float _alpha = 0.5f - _distance * 0.04f;
            kickAreaSprite.color = new Color(silhouetteColor, silhouetteColor, silhouetteColor, _alpha);
        }
        //5 이상멀어지면 작아짐
        else {
            // Scale matches the formula's value at distance 5 (1.7), but alpha drops from the
            // formula's 0.3 to a flat 0.2.
            kickAreaSpriteTr.localScale = new Vector3(1.7f, 1.7f, 1);
            kickAreaSprite.color = new Color(silhouetteColor, silhouetteColor, silhouetteColor, 0.2f);
        }
        // 회전운동 1씩
        kickAreaSpriteTr.eulerAngles = new Vector3(0, 0, degree);
        // Rotates one degree per frame rather than per second, so spin speed follows frame rate.
        // The angle wraps from 0 back to 360.
        degree--;
        if (degree <= 0) {
            degree = 360;
        }
    }

    /// <summary>
    /// Used when no enemies remain. For the BASIC ball it first switches on the effect object for
    /// the current perfectCount tier and switches off the tier below, or clears all effects below
    /// 5. It then launches a dribble for the two Dribble types; the Shoot types have no case and
    /// only the effect step runs.
    /// </summary>
    void BallControlMechanism(BallType bType) {
        if (ShopManager.instance.curBall == (int)E.BALL_TYPE.BASIC) {
            // Tiers are checked from highest down, so a count of 17 matches only the 15 branch:
            // wind on, fire off.
            if (perfectCount >= 20) {
                thunderBallObj.SetActive(true);
                windBallObj.SetActive(false);
            }
            else if (perfectCount >= 15) {
                windBallObj.SetActive(true);
                fireBallObj.SetActive(false);
            }
            else if (perfectCount >= 10) {
                fireBallObj.SetActive(true);
                slashBallObj.SetActive(false);
            }
            else if (perfectCount >= 5) {
                // 슬래시 이펙트 유지
            }
            else {
                SetKickBallEffect(BallEffectType.NONE);
            }
        }
        switch (bType) {
            // 퍼펙트킥 - 트릭샷
            case BallType.DribblePerfect:
                // 드리블 구간에서의 달성치 체크
                PlayGameCenter.instance.CheckAchieve(PlayGameCenter.CheckAchiveType.DRIBBLE);
                // Only the perfect dribble marks GameManager.isPerfect; the good dribble leaves it
                // as it was.
                GameManager.instance.isPerfect = true;
                isSucessKick = true;
                // BallTouch set gravity to 0 before calling here, and a dribble puts it back to 3
                // so the ball arcs and falls.
                bRigidbody.gravityScale = 3;
                bAnimator.enabled = true;
                bAnimator.Play("Idle");
                bAnimator.SetTrigger("Perfect");

                // The kicker follows the ball upward but never drops below -3.1. For example, a
                // ball at y -3.5 gives player y -3.1, and a ball at -2.0 gives -2.0.
                if (bManager.transform.position.y > -3.1f) {
                    playerPos.y = bManager.transform.position.y;
                }
                else {
                    playerPos.y = -3.1f;
                }

                playerPos.x = -5.5f;
                pManager.transform.transform.position = playerPos;
                // Perfect dribble launches at (6, 5), softer than the good dribble's (8, 6) below.
                bRigidbody.velocity = new Vector2(6f, 5.0f);
                bBox.sharedMaterial.friction = 0.4f;
                bBox.enabled = false;
                bBox.enabled = true;
                StartCoroutine(CoCheckBallVelocityZero(0.5f));
                pAnimator.Play("Shoot", -1, 0);
                isCanTouch = false;
                break;
            // 좋은킥 - 드리블샷
            case BallType.DribbleGood:
                // 드리블 구간에서의 달성치 체크
                PlayGameCenter.instance.CheckAchieve(PlayGameCenter.CheckAchiveType.DRIBBLE);
                isSucessKick = true;
                bRigidbody.gravityScale = 3;
                bAnimator.enabled = true;
                bAnimator.Play("Idle");
                bAnimator.SetTrigger("Perfect");

                if (bManager.transform.position.y > -3.1f) {
                    playerPos.y = bManager.transform.position.y;
                }
                else {
                    playerPos.y = -3.1f;
                }
                playerPos.x = -5.5f;
                pManager.transform.transform.position = playerPos;
                // The good dribble sends the ball faster and higher than the perfect one.
                bRigidbody.velocity = new Vector2(8f, 6f);
                bBox.sharedMaterial.friction = 0.4f;
                bBox.enabled = false;
                bBox.enabled = true;
                StartCoroutine(CoCheckBallVelocityZero(0.5f));
                pAnimator.Play("Shoot", -1, 0);
                isCanTouch = false;
                break;
        }
    }

    //호출 : EventTrigger - Tap //상속하면안댐 restartBtn.onClick과 EventTrigger에 겹칩
    public void BallTouch() {
        // Taps are ignored unless a launch or revival has opened the window.
        if (!isCanTouch) {
            return;
        }
        touchToContinueObj.SetActive(false);
        //타임스케일 리턴처리
        if (isTimeScaleReturn) {
            isTimeScaleReturn = false;
            Time.timeScale = returnTimeScale;
        }
        // Negative enemy counts are clamped to 0 before being compared against 0 below.
        if (GameManager.instance.enemyCount < 0) {
            GameManager.instance.enemyCount = 0;
        }

        // The shield only acts when the tap is neither perfect nor a miss, so good taps (or taps
        // with no flag set) become perfect and misses are not saved. Each use costs one charge.
        if (BoostItemManager.instance.itemInfos[(int)E.BOOST_TYPE.PERFECT_SHIELD].IsUse && (isPerfect == false && isMiss == false)) {
            BoostItemManager.instance.curshieldCount--;
            BoostItemManager.instance.SetShieldCountText();
            isPerfect = true;
            SFXManager.instance.SFXPlay(SFXManager.SFXType.BoostActive);
            BoostItemManager.instance.SetBoostEffect(E.BOOST_TYPE.PERFECT_SHIELD, true);
            // When the last charge is used, the boost UI, effect and counter are turned off and
            // IsUse is cleared, so later taps skip the shield.
            if (BoostItemManager.instance.curshieldCount == 0) {
                BoostItemManager.instance.TurnOffBoostUI(E.BOOST_TYPE.PERFECT_SHIELD);
                BoostItemManager.instance.SetBoostEffect(E.BOOST_TYPE.PERFECT_SHIELD, false);
                BoostItemManager.instance.shieldCountObj.SetActive(false);
                BoostItemManager.instance.itemInfos[(int)E.BOOST_TYPE.PERFECT_SHIELD].IsUse = false;
            }
        }

        // Perfect and good taps score the same: 20 points with the special SUPER_SAIYAN costume,
        // otherwise 10. The difference is that a perfect raises the combo, while a good resets it
        // to 0.
        if (isPerfect) {
            //폭주볼 효과 점수증대
            if(ShopManager.instance.curCostume == (int)E.COSTUME_TYPE.SUPER_SAIYAN && ShopManager.instance.costumeType == ShopManager.COSTUME_TYPE.SPECIAL) {
                // The super saiyan costume with costumeType SPECIAL doubles the points per kick, 20
                // instead of 10.
                GameManager.instance.RecordScore(20);
            }
            else {
                GameManager.instance.RecordScore(10);
            }
            pManager.kickType = PlayerManager.KickType.Perfect;
            kickJudge = KickJudge.PERFECT;
            // PerfectPlus runs before SetCombo so the combo display shows the incremented count.
            PerfectPlus();
            comboManager.SetCombo(perfectCount);
            sb.Remove(0, sb.Length);

            GameManager.instance.isPerfect = true;
            isSucessKick = true;
            // Gravity is zeroed before the launch. Shoot leaves it at 0, while the dribble path
            // sets it back to 3.
            bRigidbody.gravityScale = 0;
            // With enemies left the tap becomes a shot; with none it becomes a dribble.
            if (GameManager.instance.enemyCount > 0) {
                Shoot();
            }
            else {
                BallControlMechanism(BallType.DribblePerfect);
            }
        }
        else if (isGoodEarly || isGoodLate) {
            //폭주볼 효과 점수증대 - Good에 대한 볼 이펙트 변화가 없으므로, 이 경우에 대한 효과는 설계상 사라짐.
            if (ShopManager.instance.curCostume == (int)E.COSTUME_TYPE.SUPER_SAIYAN && ShopManager.instance.costumeType == ShopManager.COSTUME_TYPE.SPECIAL) {
                GameManager.instance.RecordScore(20);
            }
            else {
                GameManager.instance.RecordScore(10);
            }
            // A good tap breaks the combo, which also drops the ball effect tier on the next kick.
            perfectCount = 0;
            comboManager.SetCombo(perfectCount);

            pManager.kickType = PlayerManager.KickType.Good;
            kickJudge = KickJudge.GOOD;
            isSucessKick = true;
            bRigidbody.gravityScale = 0;
            if (GameManager.instance.enemyCount > 0) {
                Shoot();
            }
            else {
                BallControlMechanism(BallType.DribbleGood);
            }
        }
        else if (isMiss) {
            // A miss starts the revival check with "Miss" as the animation prefix; if no flag is
            // set, the tap has no effect beyond the steps above.
            StartCoroutine(CoRevivalCheck("Miss"));
        }
    }

    //FrontBack에서 뒤로 넘어가면 호출
    public void SetStumble() {
        // Same revival flow as a miss, but with "Stumble" as the animation prefix and achievement
        // key.
        StartCoroutine(CoRevivalCheck("Stumble"));
    }

    // 부활확인
    IEnumerator CoRevivalCheck(string trigger) {
        // Stored in the field because the continue popup's give-up path, which runs later, needs
        // the same prefix.
        this.trigger = trigger; // 글로벌 변수화 (광고볼때도 계산해야하므로)
        BallTouchObj.SetActive(false);

        //부활 아이템을 사용 중이면 바로 부활
        if (BoostItemManager.instance.itemInfos[(int)E.BOOST_TYPE.REVIVAL].IsUse) {
            // Unscaled update mode lets the break animation play while Time.timeScale is 0.
            pAnimator.updateMode = AnimatorUpdateMode.UnscaledTime; //애니메이션 모드 UI로(타임스케일 0이어도 재생됨)
            pAnimator.Play(trigger + "Break", -1, 0);
            // The current time scale is saved before pausing, so the next tap can restore it
            // through isTimeScaleReturn.
            returnTimeScale = Time.timeScale;
            Time.timeScale = 0;
            // A real-time wait is used because timeScale is 0 at this point.
            yield return StartCoroutine(WaitForRealSeconds(1));
            BoostItemManager.instance.revivalParticleObj.SetActive(true);
            BoostItemManager.instance.itemInfos[(int)E.BOOST_TYPE.REVIVAL].IsUse = false;
            BoostItemManager.instance.TurnOffBoostUI(E.BOOST_TYPE.REVIVAL);
            BoostItemManager.instance.SetBoostEffect(E.BOOST_TYPE.REVIVAL, true);
            SFXManager.instance.SFXPlay(SFXManager.SFXType.RevivalActive);
            BallTouchObj.SetActive(true);
            //터치투 리줌 true
            touchToContinueObj.SetActive(true);

            //볼, 플레이어 원위치 시키고 새볼 슈팅되게
            //최초 슈팅 연출
            // Ready > Shoot > Pass
            bAnimator.Play("Idle", -1, 0);
            pAnimator.Play("Ready");
            // The ball is put back at a fixed start spot and isPerfect is set, so the resume tap
            // is judged perfect unless the flag is cleared first.
            bManager.transform.position = new Vector3(-4.75f, -3.66f, 0);
            isPerfect = true;
            isTimeScaleReturn = true;
            isCanTouch = true;
            yield break;
        }

        // Under 400 points no continue is offered, even if canRevival was still true.
        if (GameManager.instance.score < 400) {
            GameManager.instance.canRevival = false;
        }

        // 재도전을 한 번이라도 한 경우(canrevival==false)라면 바로 게임오버 처리
        if (GameManager.instance.canRevival == false) {
            pAnimator.updateMode = AnimatorUpdateMode.UnscaledTime; //애니메이션 모드 UI로(타임스케일 0이어도 재생됨)
            // 늘어짐 방지 - 실행 불가능하게 만들기 1
            isGameEnd = true;
            //눌리는거 방지
            BallTouchObj.SetActive(false);
            // 이펙트 없애기
            KillEffect();
            //타이머 멈추기
            Time.timeScale = 0;
            //점수 보너스가 켜져있을 경우
            if (BoostItemManager.instance.itemInfos[(int)E.BOOST_TYPE.SCORE_BONUS].IsUse) {
                // With the score bonus, the break pose plays and the count-up runs before the
                // death animation. Without it, the plain trigger animation plays at once.
                pAnimator.Play(trigger + "Break", -1, 0);
                yield return StartCoroutine(WaitForRealSeconds(1));
                yield return StartCoroutine(CoGetScoreBonus());
                pAnimator.Play(trigger + "Die", -1, 0);
            }
            else {
                pAnimator.Play(trigger, -1, 0);
            }
            // 최고기록 갱신 했는지 체크
            GameManager.instance.CheckBestScoreMove();
            // 게임오버 연출, 카메라 이펙트
            directionManager.PlayDirection(DirectionManager.DirectionType.GAMEOVER);
            //bg 멈추게
            bgAnimation.Stop();
            pauseButtonAnimator.Play("Up", -1, 0);
            #region 플레이게임센터 업적달성 기록1 - 몇 판 했는가
            PlayGameCenter.instance.CheckAchieve(PlayGameCenter.CheckAchiveType.DEAD);
            // Every death counts toward DEAD, and the trigger adds the back or front variant.
            switch (trigger) {
                case "Stumble":
                    PlayGameCenter.instance.CheckAchieve(PlayGameCenter.CheckAchiveType.DEAD_BACK);
                    break;
                case "Miss":
                    PlayGameCenter.instance.CheckAchieve(PlayGameCenter.CheckAchiveType.DEAD_FRONT);
                    break;
            }
            #endregion
            // Started without waiting, so the boost UI is turned off right away while the salesman
            // check waits one real second.
            StartCoroutine(CoSalesmanCheck());
            //부스트 UI 끄기
            BoostItemManager.instance.TurnOffBoostUI();
        }
        // 재도전에 필요한 조건이 충족했고, 처음이라면 재도전 팝업 띄움
        else if (GameManager.instance.canRevival == true) {
            pAnimator.updateMode = AnimatorUpdateMode.UnscaledTime; //애니메이션 모드 UI로(타임스케일 0이어도 재생됨)
            pAnimator.Play(trigger + "Break", -1, 0);
            returnTimeScale = Time.timeScale;
            Time.timeScale = 0;
            yield return StartCoroutine(WaitForRealSeconds(1));

            //팝업 열리기 전 남은 코인에 따른 보유 코인 갱신and 복구에 필요한 코인 설정
            needCoin = (100 * EnemyManager.instance.curStage);
            blockCoinInContinuePopupText.text = string.Format("x {0}コインで\n  復活！", needCoin);
            // The blocking overlay is shown only when the saved coins cannot cover needCoin.
            if (DataIOUtil.GetSaveDataByInt(E.SAVEDATA_TYPE.COIN) < needCoin) {
                blockCoinInContinuePopupObj.SetActive(true);
            }
            // The coroutine ends here with time still at 0. Play continues only through one of the
            // popup's three handler methods.
            PopupManager.instance.OpenPopup(PopupManager.PopupType.CONTINUE);
        }
    }

    /// <summary>
    /// Counts the score up to 130 percent of itself in real-time steps, updating the score and
    /// best-score text, then saves a new high score. For example, 1000 gives a bonus target of
    /// 1300, a gap of 300 and a step of 300/30+1 = 11, which is 28 steps of 0.1 s. A score of 0
    /// makes no steps.
    /// </summary>
    IEnumerator CoGetScoreBonus() {
        yield return null;
        BoostItemManager.instance.SetBoostEffect(E.BOOST_TYPE.SCORE_BONUS, true);
        float _score = GameManager.instance.score;
        float _highScore = DataIOUtil.GetSaveDataByInt(E.SAVEDATA_TYPE.HIGHSCORE);
        float _bonusScore = Mathf.Round(_score * 1.3f);
        float _gap = _bonusScore - _score;
        // The cast applies to _gap before the division, so this is integer division; the +1 keeps
        // the step at least 1 for small gaps.
        int _increaseValue = (int)_gap / 30 + 1;
        while (_score < _bonusScore) {
            _score += _increaseValue;
            // The last step is capped so the count lands exactly on the bonus target.
            if (_score > _bonusScore) {
                _score = _bonusScore;
            }
            GameManager.instance.scoreText.text = _score.ToString("#,#");
            if (_score > _highScore) {
                _highScore = _score;
                GameManager.instance.bestScoreText.text = _score.ToString("#,#");
            }
            // Once the counted score passes the challenge score, 100 coins are awarded and the
            // board switches to its win state. isChallengeMode is then cleared so this fires only
            // once.
            if (StaticContainer.isChallengeMode && _score > StaticContainer.challengeScore) {
                GameManager.instance.GetCoin(100);
                SFXManager.instance.SFXPlay(SFXManager.SFXType.GetAdCoin);
                RankingManager.instance.rankingBoardLightObj.SetActive(false);
                RankingManager.instance.rankingBoardProfileObj.SetActive(false);
                RankingManager.instance.rankingBoardWinTextObj.SetActive(true);
                RankingManager.instance.rankingBoardChallengeScoreTextObj.SetActive(false);
                RankingManager.instance.rankingBoardSuccessObj.SetActive(true);
                StaticContainer.isChallengeMode = false;

            }
            SFXManager.instance.SFXPlay(SFXManager.SFXType.BonusScore);
            yield return StartCoroutine(WaitForRealSeconds(0.1f));
        }
        // The high score is saved only after the count-up ends, and is compared with the saved
        // value rather than the running _highScore.
        if (_score > DataIOUtil.GetSaveDataByInt(E.SAVEDATA_TYPE.HIGHSCORE)) {
            DataIOUtil.SetSaveData(E.SAVEDATA_TYPE.HIGHSCORE, _score);
            GameManager.instance.isRenewBestScore = true;
        }
       
        // Writes the bonus-inflated score back so later game-over code sees the final value.
        GameManager.instance.score = _score;
        BoostItemManager.instance.SetBoostEffect(E.BOOST_TYPE.SCORE_BONUS, false);
    }

    /// <summary>
    /// popup 열었을 때 제거
    /// 복귀 후 플레이어 트리거
    /// </summary>
    public void GoContinueByAd() {
        BallTouchObj.SetActive(true);
        touchToContinueObj.SetActive(true);
        StaticContainer.deathCount = 0;
        PopupManager.instance.ClosePopup();
        GameManager.instance.canRevival = false;

        // Ready > Shoot > Pass
        bAnimator.Play("Idle", -1, 0);
        pAnimator.Play("Ready");
        bManager.transform.position = new Vector3(-4.75f, -3.66f, 0);
        isPerfect = true;
        isTimeScaleReturn = true;
        isCanTouch = true;
    }

    /// <summary>
    /// Resumes by paying needCoin, as computed by the CoRevivalCheck call that opened the popup.
    /// For example, 500 saved coins and needCoin 300 leave 200, which is saved and shown. The rest
    /// matches GoContinueByAd except that deathCount is not touched.
    /// </summary>
    public void GoContinueByCoin() {
        BallTouchObj.SetActive(true);
        touchToContinueObj.SetActive(true);
        int _coin = DataIOUtil.GetSaveDataByInt(E.SAVEDATA_TYPE.COIN) - needCoin;
        DataIOUtil.SetSaveData(E.SAVEDATA_TYPE.COIN, _coin);
        UIManager.instance.SetCoinText(_coin);
        PopupManager.instance.ClosePopup();
        GameManager.instance.canRevival = false;
        // Ready > Shoot > Pass
        bAnimator.Play("Idle", -1, 0);
        pAnimator.Play("Ready");
        bManager.transform.position = new Vector3(-4.75f, -3.66f, 0);
        isPerfect = true;
        isTimeScaleReturn = true;
        isCanTouch = true;
    }

    /// <summary>
    /// 미스 팝업에서 포기 눌렀을때
    /// popup 끔
    /// 게임 오버 처리
    /// </summary>
    public void GiveUpContinue() {
        // A wrapper so a UI button can start the coroutine.
        StartCoroutine(CoGiveUpContinue());
    }

    /// <summary>
    /// Same game-over steps as in CoRevivalCheck, but without the break animation and one-second
    /// wait, since those already played before the popup opened.
    /// </summary>
    IEnumerator CoGiveUpContinue() {
        //팝업 닫기
        PopupManager.instance.ClosePopup();
        pAnimator.updateMode = AnimatorUpdateMode.UnscaledTime; //애니메이션 모드 UI로(타임스케일 0이어도 재생됨)
        // 늘어짐 방지 - 실행 불가능하게 만들기 1
        isGameEnd = true;
        //눌리는거 방지
        BallTouchObj.SetActive(false);
        // 이펙트 없애기
        KillEffect();
        //타이머 멈추기
        Time.timeScale = 0;
        //점수 보너스가 켜져있을 경우
        if (BoostItemManager.instance.itemInfos[(int)E.BOOST_TYPE.SCORE_BONUS].IsUse) {
            yield return StartCoroutine(CoGetScoreBonus());
            pAnimator.Play(trigger + "Die", -1, 0);
        }
        else {
            pAnimator.Play(trigger, -1, 0);
        }
        // 최고기록 갱신 했는지 체크
        GameManager.instance.CheckBestScoreMove();
        // 게임오버 연출, 카메라 이펙트
        directionManager.PlayDirection(DirectionManager.DirectionType.GAMEOVER);
        //bg 멈추게
        bgAnimation.Stop();
        pauseButtonAnimator.Play("Up", -1, 0);
        #region 플레이게임센터 업적달성 기록1 - 몇 판 했는가
        PlayGameCenter.instance.CheckAchieve(PlayGameCenter.CheckAchiveType.DEAD);
        switch (trigger) {
            case "Stumble":
                PlayGameCenter.instance.CheckAchieve(PlayGameCenter.CheckAchiveType.DEAD_BACK);
                break;
            case "Miss":
                PlayGameCenter.instance.CheckAchieve(PlayGameCenter.CheckAchiveType.DEAD_FRONT);
                break;
        }
        #endregion
        StartCoroutine(CoSalesmanCheck());
        //부스트 UI 끄기
        BoostItemManager.instance.TurnOffBoostUI();
    }

    // 게임오버 후 판매원 광고
    IEnumerator CoSalesmanCheck() {
        // Waits in real time because timeScale is 0 after game over.
        yield return StartCoroutine(WaitForRealSeconds(1));
        //일단 오늘 등장했다는 여부 체크
        // AppearSalesman true means the free salesman can still be offered today; false shows the
        // recharge timer instead.
        switch (SalesmanManager.instance.AppearSalesman) {
            //오늘 무료판매원 한번 본 경우
            case false:
                UIManager.instance.rechargeTimeObj.SetActive(true);
                break;
            //무료 판매원을 아직 한번도 안본 경우
            case true:
                UIManager.instance.salesmanObj.SetActive(true);
                break;
        }
    }

    // WaitForSecondsRealtime이 작동하지 않아서 새로 만듦.
    IEnumerator WaitForRealSeconds(float _time) {
        // Checks realtimeSinceStartup once per frame. Time.timeScale does not affect it, so this
        // wait still ends while the game is paused.
        float _start = Time.realtimeSinceStartup;
        while (Time.realtimeSinceStartup < _start + _time) {
            yield return null;
        }
    }

    // 킥시,실행하는 함수
    void Shoot() {
        //슛볼 횟수 기록하기
        isShoot = true;
        //플레이게임 센터 슈팅 기록
        PlayGameCenter.instance.CheckAchieve(PlayGameCenter.CheckAchiveType.SHOOT);
        dustObj.SetActive(true);
        dustAnimator.SetTrigger("Dust");
        
        // The initial 45 is always replaced by the branch that follows.
        float _dis = 45;

        if (kickJudge == KickJudge.PERFECT) {
            _dis = 45;
        }
        else {
            _dis = 30;
        }
        #region 이펙트 처리
        // The BASIC ball uses this class's own effect objects; any other ball hands the combo
        // count to BallEffectManager.
        if (ShopManager.instance.curBall == (int)E.BALL_TYPE.BASIC) {
            if (perfectCount >= 20) {
                SetKickBallEffect(BallEffectType.THUNDER);
            }
            else if (perfectCount >= 15) {
                SetKickBallEffect(BallEffectType.WIND);
            }
            else if (perfectCount >= 10) {
                SetKickBallEffect(BallEffectType.FIRE);
            }
            else if (perfectCount >= 5) {
                SetKickBallEffect(BallEffectType.SLASH);
            }
            else {
                SetKickBallEffect(BallEffectType.NONE);
            }
        }
        else {
            BallEffectManager.instance.Shoot(perfectCount);
        }
        #endregion
        isCanTouch = false;
        // The ball animator stays off so the shoot sprite shows. Only a dribble launch in
        // BallControlMechanism turns it back on.
        bAnimator.enabled = false;
        bManager.spriteRenderer.sprite = bManager.shootSprites[ShopManager.instance.curBall];
        bManager.PlayParticle(BallManager.ParticleType.ElectricityBall);

        // 보스 나왔을 때 슛하는 모드라면, 바로 ShootToBoss 호출
        if (GameManager.instance.isBossAppear) {
            ShootToBoss();
        }
        // 아니라면, 높이에 따른 AI가 작동하도록 처리
        else {
            // All three height types run the same code. Only the kicker's clamped y picks the
            // move: for example, y -3.0 gives Volley at (speed, 3), -2.0 gives Volley at (speed,
            // -5), and -1.0 gives Overhead at (speed, -15).
            switch (bManager.returnHeightType) {
                case BallManager.ReturnHeightType.Top:

                    if (bManager.transform.position.y > -3.1f) {
                        playerPos.y = bManager.transform.position.y;
                    }
                    else {
                        playerPos.y = -3.1f;
                    }

                    playerPos.x = -5.5f;
                    pManager.transform.transform.position = playerPos;
                    if (playerPos.y < -2.7f) {
                        pAnimator.Play("Volley", -1, 0);
                        bRigidbody.velocity = new Vector2(_dis, 3f);
                    }
                    else if (playerPos.y < -1.6f) {
                        pAnimator.Play("Volley", -1, 0);
                        bRigidbody.velocity = new Vector2(_dis, -5f);
                    }
                    else {
                        pAnimator.Play("Overhead", -1, 0);
                        bRigidbody.velocity = new Vector2(_dis, -15f);
                    }
                    break;
                case BallManager.ReturnHeightType.Middle:
                    if (bManager.transform.position.y > -3.1f) {
                        playerPos.y = bManager.transform.position.y;
                    }
                    else {
                        playerPos.y = -3.1f;
                    }

                    playerPos.x = -5.5f;
                    pManager.transform.transform.position = playerPos;
                    if (playerPos.y < -2.7f) {
                        pAnimator.Play("Volley", -1, 0);
                        bRigidbody.velocity = new Vector2(_dis, 3f);
                    }
                    else if (playerPos.y < -1.6f) {
                        pAnimator.Play("Volley", -1, 0);
                        bRigidbody.velocity = new Vector2(_dis, -5f);
                    }
                    else {
                        pAnimator.Play("Overhead", -1, 0);
                        bRigidbody.velocity = new Vector2(_dis, -15f);
                    }
                    break;
                case BallManager.ReturnHeightType.Bottom:
                    if (bManager.transform.position.y > -3.1f) {
                        playerPos.y = bManager.transform.position.y;
                    }
                    else {
                        playerPos.y = -3.1f;
                    }

                    playerPos.x = -5.5f;
                    pManager.transform.transform.position = playerPos;
                    if (playerPos.y < -2.7f) {
                        pAnimator.Play("Volley", -1, 0);
                        bRigidbody.velocity = new Vector2(_dis, 3f);
                    }
                    else if (playerPos.y < -1.6f) {
                        pAnimator.Play("Volley", -1, 0);
                        bRigidbody.velocity = new Vector2(_dis, -5f);
                    }
                    else {
                        pAnimator.Play("Overhead", -1, 0);
                        bRigidbody.velocity = new Vector2(_dis, -15f);
                    }
                    break;
            }
        }
    }

    /// <summary>
    /// Same height logic as Shoot, but with a lower speed of 35 for a perfect and 30 for a good. No
    /// effect, animator or sprite changes are made here, since Shoot has already done them.
    /// </summary>
    void ShootToBoss() {
        float _dis = 35;

        if (kickJudge == KickJudge.PERFECT) {
            _dis = 35;
        }
        else {
            _dis = 30;
        }
        switch (bManager.returnHeightType) {
            case BallManager.ReturnHeightType.Top:
                if (bManager.transform.position.y > -3.1f) {
                    playerPos.y = bManager.transform.position.y;
                }
                else {
                    playerPos.y = -3.1f;
                }

                playerPos.x = -5.5f;
                pManager.transform.transform.position = playerPos;
                if (playerPos.y < -2.7f) {
                    pAnimator.Play("Volley", -1, 0);
                    bRigidbody.velocity = new Vector2(_dis, 3f);
                }
                else if (playerPos.y < -1.6f) {
                    pAnimator.Play("Volley", -1, 0);
                    bRigidbody.velocity = new Vector2(_dis, -5f);
                }
                else {
                    pAnimator.Play("Overhead", -1, 0);
                    bRigidbody.velocity = new Vector2(_dis, -15f);
                }
                break;
            case BallManager.ReturnHeightType.Middle:
                if (bManager.transform.position.y > -3.1f) {
                    playerPos.y = bManager.transform.position.y;
                }
                else {
                    playerPos.y = -3.1f;
                }

                playerPos.x = -5.5f;
                pManager.transform.transform.position = playerPos;
                if (playerPos.y < -2.7f) {
                    pAnimator.Play("Volley", -1, 0);
                    bRigidbody.velocity = new Vector2(_dis, 3f);
                }
                else if (playerPos.y < -1.6f) {
                    pAnimator.Play("Volley", -1, 0);
                    bRigidbody.velocity = new Vector2(_dis, -5f);
                }
                else {
                    pAnimator.Play("Overhead", -1, 0);
                    bRigidbody.velocity = new Vector2(_dis, -15f);
                }
                break;
            case BallManager.ReturnHeightType.Bottom:
                if (bManager.transform.position.y > -3.1f) {
                    playerPos.y = bManager.transform.position.y;
                }
                else {
                    playerPos.y = -3.1f;
                }

                playerPos.x = -5.5f;
                pManager.transform.transform.position = playerPos;
                if (playerPos.y < -2.7f) {
                    pAnimator.Play("Volley", -1, 0);
                    bRigidbody.velocity = new Vector2(_dis, 3f);
                }
                else if (playerPos.y < -1.6f) {
                    pAnimator.Play("Volley", -1, 0);
                    bRigidbody.velocity = new Vector2(_dis, -5f);
                }
                else {
                    pAnimator.Play("Overhead", -1, 0);
                    bRigidbody.velocity = new Vector2(_dis, -15f);
                }
                break;
        }
    }

    //드리블 킥을 위한 공 천천히 멈추게 하는 코루틴
    IEnumerator CoCheckBallVelocityZero(float delay) {
        // Uses scaled time, so while timeScale is 0 this check does not advance.
        yield return new WaitForSeconds(delay);
        // Once horizontal speed drops to 2 or less, friction is removed (collider toggled so it
        // takes effect) and the ball rolls back left at 3.5.
        if (bRigidbody.velocity.x <= 2) {
            bBox.sharedMaterial.friction = 0f;
            bBox.enabled = false;
            bBox.enabled = true;
            bRigidbody.velocity = new Vector2(-3.5f, 0f);
        }
        else {
            // Otherwise it starts a fresh check with no delay, repeating until the ball slows
            // down.
            StartCoroutine(CoCheckBallVelocityZero(0f));
        }
    }

    public bool GetIsGameStart() {
        return isGameStart;
    }

    public bool IsGameEnd {
        get { return isGameEnd; }
        set { isGameEnd = value; }
    }

    /// <summary>
    /// For the BASIC ball, the tiers by perfectCount are SLASH from 5, FIRE from 10, WIND from 15
    /// and THUNDER from 20; NONE is used below 5.
    /// </summary>
    public enum BallEffectType {
        FIRE,       //주황
        WIND,       //하늘
        THUNDER,    //노랑
        NONE,        //사라짐
        SLASH
    }

    /// <summary>
    /// Only the two Dribble values are handled by BallControlMechanism.
    /// </summary>
    enum BallType {
        DribblePerfect,
        DribbleGood,
        ShootPerfect,
        ShootGood
    }

    /// <summary>
    /// Perfect gives the faster shot speed in Shoot and ShootToBoss.
    /// </summary>
    public enum KickJudge {
        GOOD,
        PERFECT
    }

    /// <summary>
    /// Each tier turns on its own objects and turns off the tier below, which relies on the count
    /// climbing one tier at a time. NONE clears the fire, wind, hurricane, thunder and slash
    /// objects.
    /// </summary>
    public void SetKickBallEffect(BallEffectType eType) {
        switch (eType) {
            case BallEffectType.SLASH:
                slashBallObj.SetActive(true);
                slashAnim.Play();
                break;
            case BallEffectType.FIRE:
                SFXManager.instance.SFXPlay(SFXManager.SFXType.FireBall);
                slashBallObj.SetActive(false);
                birdBallObj.SetActive(true);
                fireBallObj.SetActive(true);
                break;
            case BallEffectType.WIND:
                SFXManager.instance.SFXPlay(SFXManager.SFXType.WindBall);
                fireBallObj.SetActive(false);
                windBallObj.SetActive(true);
                hurricaneObj.SetActive(true);
                break;
            case BallEffectType.THUNDER:
                windBallObj.SetActive(false);
                thunderBallObj.SetActive(true);
                break;
            case BallEffectType.NONE:
                fireBallObj.SetActive(false);
                windBallObj.SetActive(false);
                hurricaneObj.SetActive(false);
                thunderBallObj.SetActive(false);
                slashBallObj.SetActive(false);
                break;
        }
    }

    /// <summary>
    /// 슈팅했을 때, 다시 히트존에 들어왔을 때 파생이펙트 사라지게
    /// </summary>
    /// <param name="thunderX">만약 번개볼이면 이펙트 재생 시작x좌표</param>
    public void SetHitBallEffect(float thunderX) {
        // Uses the same tiers as Shoot. At 20 or more the thunder animation plays from thunderX;
        // lower tiers hide that tier's short-lived parts; below 5 everything is cleared.
        if (perfectCount >= 20) {
            thunderPos.x = thunderX;
            thunderAnim.transform.localPosition = thunderPos;
            thunderAnim.Play();
            SFXManager.instance.SFXPlay(SFXManager.SFXType.ThunerBall);
        }
        else if (perfectCount >= 15) {
            hurricaneObj.SetActive(false);
        }
        else if (perfectCount >= 10) {
            fireBallObj.SetActive(false);
            birdBallObj.SetActive(false);
        }
        else if(perfectCount >= 5) {
            slashBallObj.SetActive(false);
        } else {
            fireBallObj.SetActive(false);
            windBallObj.SetActive(false);
            hurricaneObj.SetActive(false);
            thunderBallObj.SetActive(false);
            slashBallObj.SetActive(false);
        }
    }

    /// <summary>
    /// 퍼펙트는 맥스 퍼펙트 오브젝트 관리 및 DB저장(자동저장)
    /// </summary>
    public void PerfectPlus() {
        // Raises the combo. A new in-run maximum that also beats the saved HIGHPERFECT is saved
        // and reported at once, so with a saved best of 25, every perfect from 26 upward saves and
        // reports again.
        perfectCount++;
        if (perfectCount > maxPerfectCount) {
            maxPerfectCount = perfectCount;
            //최고기록이면 별도로 DB에 기록하고, 게임센터에도 별도로 보낸다.
            if(maxPerfectCount > DataIOUtil.GetSaveDataByInt(E.SAVEDATA_TYPE.HIGHPERFECT)) {
                DataIOUtil.SetSaveData(E.SAVEDATA_TYPE.HIGHPERFECT, maxPerfectCount);
                PlayGameCenter.instance.ReportScore(PlayGameCenter.ReportType.PERFECT, maxPerfectCount);
            }
        }
    }

    /// <summary>
    /// 콤보이펙트 없애기 (게임오버)
    /// </summary>
    void KillEffect() {
        // Clears the combo effect, the slash object and the thunder animation object when the game
        // ends.
        comboManager.KillComboEffect();
        slashBallObj.SetActive(false);
        thunderAnim.gameObject.SetActive(false);

    }

    void OnDestroy() {
        // Clears the static reference so nothing reaches a destroyed component through it.
        instance = null;
    }
}
