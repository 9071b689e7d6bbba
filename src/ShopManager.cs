/*
 * Runs an in-game shop with three tabs: special costumes, uniforms and balls. Each item's state is
 * stored as a string through DataIOUtil: "True" for the equipped item, "False" for owned but not
 * equipped, and "Off" for not yet owned. InitShopData reads those tables to restore the equipped
 * costume and ball onto the in-game animators, and InitShop then redraws the shop with the special
 * tab open. Tab clicks swap the visible panel and call the matching Init...Shop method, which
 * fills four or eight slots for the current page from the stored states. Item clicks spend coins
 * from save data, set the previous item to "False" and the new one to "True", and swap animator
 * controllers, while cash-priced special costumes are handed to IAPManager.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections;
using System.Collections.Generic;
using System;
using DG.Tweening;

/// <summary>
/// Other scripts reach this component through the static instance, which Awake sets and OnDestroy
/// clears.
/// </summary>
public class ShopManager : MonoBehaviour {
    public static ShopManager instance;
    /// <summary>
    /// Tells which of the two stored tables curCostume indexes: the special table or the uniform
    /// (costume) table.
    /// </summary>
    public enum COSTUME_TYPE {
        SPECIAL,
        NORMAL
    }

    /// <summary>
    /// Tab order doubles as the index into onTapObjs and offTapObjs, and ENUM_LENGTH is the tab
    /// count that SetTap loops over.
    /// </summary>
    public enum TAP_TYPE {
        SPECIAL,
        UNIFORM,
        BALL,
        ENUM_LENGTH
    }

    public Animator playerAnimator;
    public Animator ballAnimator;
    public Animator shopPlayerAnimator;
    public Animator shopBallAnimator;

    /// <summary>
    /// One entry per tab in TAP_TYPE order: SetTap shows the on object for the current tab and the
    /// off object for the others.
    /// </summary>
    public GameObject[] onTapObjs;
    public GameObject[] offTapObjs;

    public GameObject specialShopObj;
    public GameObject uniformShopObj;
    public GameObject ballShopObj;

    /// <summary>
    /// The current tab's prev/next buttons are moved under activePageButtonRectTr, and each tab's
    /// own holder keeps its buttons while that tab is hidden.
    /// </summary>
    public RectTransform activePageButtonRectTr;
    public RectTransform specialPageButtonRectTr;
    public RectTransform uniformPageButtonRectTr;
    public RectTransform ballPageButtonRectTr;

    public Text coinText;

    /// <summary>
    /// A special item is reparented under choiceRectTr when equipped and under noChoiceRectTr
    /// otherwise.
    /// </summary>
    public RectTransform choiceRectTr;
    public RectTransform noChoiceRectTr;

    /// <summary>
    /// Slot arrays for the special tab hold four entries each and are indexed by slot on the
    /// current page, not by costume index.
    /// </summary>
    public RectTransform[] specialItemRectTrs;
    public Image[] specialItemImages;
    public GameObject[] specialItemSunlightObjs;
    public GameObject[] priceButtonObjs;
    public Text[] specialPriceTexts;
    public GameObject[] priceCoinImageObjs;
    public GameObject[] infoObjs;
    public GameObject[] infoButtonObjs;
    public GameObject[] infoBalloonObjs;
    public Text[] infoTexts;
    public GameObject specialPrevButtonObj;
    public GameObject specialNextButtonObj;
    public GameObject[] specialComingSoonObjs;
    public GameObject[] specialComingSoonBoardObjs;
    public GameObject[] specialNameBoardObjs;
    public GameObject[] specialUnlockNameTextObjs;
    public GameObject[] specialLockNameTextObjs;
    public Text[] specialName0Texts;
    public Text[] specialName1Texts;

    public Sprite[] specialItemSprites;

    /// <summary>
    /// Uniform slot arrays, indexed by slot on a four-slot page like the special tab.
    /// </summary>
    public GameObject[] uniformLockerObjs;
    public GameObject[] uniformSelectLockerObjs;
    public GameObject[] uniformComingSoonObjs;
    public GameObject[] uniformLockerDoorObjs;
    public GameObject[] uniformGotchaObjs;
    public Image[] lockerCharacterImages;
    public Image[] selectLockerCharacterImages;
    public Text[] uniformLockerPriceTexts;
    public GameObject[] normalNameBoardObjs;
    public GameObject[] normalUnlockNameTextObjs;
    public GameObject[] normalLockNameTextObjs;
    public Text[] normalName0Texts;
    public Text[] normalName1Texts;

    public GameObject uniformPrevButtonObj;
    public GameObject uniformNextButtonObj;

    public Sprite[] uniformItemSprites;

    /// <summary>
    /// Ball slot arrays, indexed by slot on an eight-slot page.
    /// </summary>
    public GameObject[] ballLockerObjs;
    public GameObject[] ballGotchaObjs;
    public GameObject[] ballCheckObjs;
    public GameObject[] ballComingSoonObjs;
    public GameObject[] ballLockerDoorObjs;
    public Image[] lockerBallImages;
    public Text[] ballLockerPriceTexts;

    public GameObject ballPrevButtonObj;
    public GameObject ballNextButtonObj;

    public Sprite[] ballItemSprites;

    /// <summary>
    /// Controllers are indexed by item index, so their order must line up with the matching
    /// state-name arrays below and with the stored tables.
    /// </summary>
    public RuntimeAnimatorController[] specialPlayerControllers;
    public RuntimeAnimatorController[] normalPlayerControllers;
    public RuntimeAnimatorController[] ballControllers;

    /// <summary>
    /// Animator state names played on the shop preview animators, indexed by costume or ball index
    /// in the same order as the controller arrays.
    /// </summary>
    public readonly string[] specialPlayerStates = { "manager", "devileater", "supersaiyan", "perguson" };
    public readonly string[] normalPlayerStates = { "normal", "germany", "italy", "brazil", "cote", "korea", "argen", "dort", "inter", "hyundai", "mexico" };
    public readonly string[] ballStates = { "normal", "worldcup", "wilson", "dragonball", "dodgeball", "eye", "donut" };

    /// <summary>
    /// Current page of each tab. An item's index is page * slots-per-page + slot.
    /// </summary>
    int specialShopPage;
    int uniformShopPage;
    int ballShopPage;

    TAP_TYPE curTapType = TAP_TYPE.SPECIAL;

    /// <summary>
    /// Item counts read in InitShopData. Page bounds and the coming-soon slot depend on them, so
    /// InitShopData must run before any shop page is drawn.
    /// </summary>
    int specialShopDataCount;
    int uniformShopDataCount;
    int ballShopDataCount;

    /// <summary>
    /// Index of the equipped costume within the table that costumeType selects.
    /// </summary>
    [HideInInspector]
    public int curCostume;
    [HideInInspector]
    public COSTUME_TYPE costumeType = COSTUME_TYPE.NORMAL;
    [HideInInspector]
    public int curBall;

    /// <summary>
    /// Taps on the easter egg since the ball tab was last opened. isChecking is true while the
    /// five-second window opened by the first tap lasts.
    /// </summary>
    int easterEggUnlockCount;
    bool isChecking;

    /// <summary>
    /// Publishes this component as ShopManager.instance, so the most recently awakened one is the
    /// one others reach.
    /// </summary>
    void Awake() {
        instance = this;
    }

    /// <summary>
    /// Restores equipped items from storage. Special costumes are scanned first, so a "True"
    /// special costume wins over any uniform, and uniforms are scanned only if none was found. The
    /// page comes from the index: costume 6 opens page 6 / 4 = 1.
    /// </summary>
    public void InitShopData() {
        specialShopDataCount = DataIOUtil.GetSpecialShopDataKeyCount();
        uniformShopDataCount = DataIOUtil.GetCostumeDataKeyCount();
        ballShopDataCount = DataIOUtil.GetBallShopDataKeyCount();

        curCostume = -1;
        for (int i = 0; i < specialShopDataCount; ++i) {
            if (DataIOUtil.GetSpecialShopDataByString((E.SPECIALSHOPDATA_TYPE)i).Equals("True")) {
                curCostume = i;
                costumeType = COSTUME_TYPE.SPECIAL;
                playerAnimator.runtimeAnimatorController = specialPlayerControllers[curCostume];
                specialShopPage = curCostume / 4;
                break;
            }
        }

        if (costumeType == COSTUME_TYPE.NORMAL) {
            for (int i = 0; i < uniformShopDataCount; ++i) {
                if (DataIOUtil.GetCostumeDataByString((E.COSTUMEDATA_TYPE)i).Equals("True")) {
                    curCostume = i;
                    playerAnimator.runtimeAnimatorController = normalPlayerControllers[curCostume];
                    uniformShopPage = curCostume / 4;
                    break;
                }
            }
        }

        // Fallback when no costume is marked "True" in either table: uniform 0 is equipped and
        // saved, so later code never sees -1 as curCostume.
        switch (curCostume) {
            case -1:
                curCostume = 0;
                playerAnimator.runtimeAnimatorController = normalPlayerControllers[curCostume];
                uniformShopPage = curCostume / 4;
                DataIOUtil.SetCostumeData((E.COSTUMEDATA_TYPE)curCostume, "True");
                break;
        }

        // The first ball marked "True" is equipped and its effect started. If none is marked,
        // curBall keeps its current value and ballShopPage is not changed. Balls use eight slots
        // per page, so ball 9 opens page 1.
        for (int i = 0; i < ballShopDataCount; ++i) {
            if (DataIOUtil.GetBallShopDataByString((E.BALLSHOPDATA_TYPE)i).Equals("True")) {
                curBall = i;
                ballAnimator.runtimeAnimatorController = ballControllers[curBall];
                ballShopPage = curBall / 8;
                BallEffectManager.instance.InitBallEffect(curBall);
                break;
            }
        }
    }

    /// <summary>
    /// Prepares the shop each time it opens: it selects the special tab, shows the coin count and
    /// rechecks the equipped special costume before drawing.
    /// </summary>
    public void InitShop() {
        curTapType = TAP_TYPE.SPECIAL;
        SetTap();

        // The coin count is shown as stored text, prefixed with "x ".
        coinText.text = string.Format("x {0}", DataIOUtil.GetSaveDataByString(E.SAVEDATA_TYPE.COIN));

        switch (costumeType) {
            case COSTUME_TYPE.SPECIAL:
                // A special costume that is no longer "True" is dropped, and uniform 0 is equipped
                // and saved instead. This happens, for example, after RefundSpecialItem set it to
                // "Off". The empty branch keeps a still-owned costume as it is.
                if (DataIOUtil.GetSpecialShopDataByString((E.SPECIALSHOPDATA_TYPE)curCostume).Equals("True")) {

                } else {
                    curCostume = 0;
                    costumeType = COSTUME_TYPE.NORMAL;
                    playerAnimator.runtimeAnimatorController = normalPlayerControllers[curCostume];
                    uniformShopPage = curCostume / 4;
                    DataIOUtil.SetCostumeData((E.COSTUMEDATA_TYPE)curCostume, "True");
                }
                break;
        }

        // Plays the preview state for the equipped costume and ball from time 0, so the shop shows
        // the current look.
        switch (costumeType) {
            case COSTUME_TYPE.NORMAL:
                shopPlayerAnimator.Play(normalPlayerStates[curCostume], -1, 0f);
                break;
            case COSTUME_TYPE.SPECIAL:
                shopPlayerAnimator.Play(specialPlayerStates[curCostume], -1, 0f);
                break;
        }
        shopBallAnimator.Play(ballStates[curBall], -1, 0f);

        // The page buttons are placed for the special tab, and then only the special panel is made
        // active and drawn, matching the tab chosen at the top.
        SetParentPageButton();
        uniformShopObj.SetActive(false);
        ballShopObj.SetActive(false);
        specialShopObj.SetActive(true);
        InitSpecialShop();
    }

    /// <summary>
    /// Static so it runs without a shop instance, which is why it rereads the item count instead of
    /// using specialShopDataCount. Only an item whose app store id matches and whose state is "Off"
    /// becomes "False" (owned, not equipped). Owned items are left alone, so repeating a restore
    /// never unequips anything.
    /// </summary>
    public static void RestoreSpecialItem(string appId) {
        int costumeCount = DataIOUtil.GetSpecialShopDataKeyCount();

        for (int i = 0; i < costumeCount; ++i) {
            if (appId.Equals(DataIOUtil.GetSpecialShopInfoAppstoreId(i))) {
                if (DataIOUtil.GetSpecialShopDataByString((E.SPECIALSHOPDATA_TYPE)i).Equals("Off")) {
                    DataIOUtil.SetSpecialShopData((E.SPECIALSHOPDATA_TYPE)i, "False");
                    break;
                }
            }
        }
    }

    /// <summary>
    /// Sets the first item with a matching app store id back to "Off", whatever its state was,
    /// including an equipped costume. InitShop later notices a refunded equipped costume and falls
    /// back to uniform 0.
    /// </summary>
    public static void RefundSpecialItem(string appId) {
        int costumeCount = DataIOUtil.GetSpecialShopDataKeyCount();

        for (int i = 0; i < costumeCount; ++i) {
            if (appId.Equals(DataIOUtil.GetSpecialShopInfoAppstoreId(i))) {
                DataIOUtil.SetSpecialShopData((E.SPECIALSHOPDATA_TYPE)i, "Off");
                break;
            }
        }
    }

    /// <summary>
    /// Equips the special costume whose app store id matches appId, marking it owned and equipped.
    /// Nothing happens when no id matches. The loop uses specialShopDataCount, so InitShopData must
    /// have run first.
    /// </summary>
    public void BuyCashSpecialItem(string appId) {
        for (int i = 0; i < specialShopDataCount; ++i) {
            if (appId.Equals(DataIOUtil.GetSpecialShopInfoAppstoreId(i))) {
                SFXManager.instance.SFXPlay(SFXManager.SFXType.Gotcha);

                switch (costumeType) {
                    case COSTUME_TYPE.SPECIAL:
                        // Unequipping the old costume first keeps a single "True" entry across
                        // both tables, which InitShopData relies on to restore the look. For a
                        // special costume, its slot is curCostume % 4: costume 5 sits in slot 1.
                        DataIOUtil.SetSpecialShopData((E.SPECIALSHOPDATA_TYPE)curCostume, "False");
                        int originalPage = curCostume % 4;
                        specialItemRectTrs[originalPage].SetParent(noChoiceRectTr);
                        specialItemImages[originalPage].color = new Color32(150, 150, 150, 255);
                        specialItemSunlightObjs[originalPage].SetActive(false);
                        break;
                    case COSTUME_TYPE.NORMAL:
                        DataIOUtil.SetCostumeData((E.COSTUMEDATA_TYPE)curCostume, "False");
                        break;
                }

                curCostume = i;
                // Slot of the new costume on a four-slot page; costume 6 maps to slot 2.
                int curShopPage = curCostume % 4;
                costumeType = COSTUME_TYPE.SPECIAL;
                DataIOUtil.SetSpecialShopData((E.SPECIALSHOPDATA_TYPE)curCostume, "True");

                specialItemRectTrs[curShopPage].SetParent(choiceRectTr);
                specialItemImages[curShopPage].color = Color.white;
                specialItemSunlightObjs[curShopPage].SetActive(true);
                priceButtonObjs[curShopPage].SetActive(false);

                // Redraws the whole page from storage so the slot edits above agree with the saved
                // states.
                InitSpecialShop();

                playerAnimator.runtimeAnimatorController = specialPlayerControllers[curCostume];
                // The in-game player restarts at Idle with the new controller, while the shop
                // preview plays the costume's named state.
                playerAnimator.Play("Idle", -1, 0f);
                shopPlayerAnimator.Play(specialPlayerStates[curCostume], -1, 0f);

                break;
            }
        }
    }

    /// <summary>
    /// Draws the four special slots of specialShopPage from stored states. Prev hides on page 0,
    /// and next hides on the last page, (count - 1) / 4. With 6 items that is 5 / 4 = 1, so pages 0
    /// and 1 exist.
    /// </summary>
    void InitSpecialShop() {
        if (specialShopPage == 0) {
            specialPrevButtonObj.SetActive(false);
        } else {
            specialPrevButtonObj.SetActive(true);
        }

        int totalPages = (specialShopDataCount - 1) / 4;
        if (specialShopPage == totalPages) {
            specialNextButtonObj.SetActive(false);
        } else {
            specialNextButtonObj.SetActive(true);
        }

        for (int i = 0; i < 4; ++i) {
            int index = specialShopPage * 4 + i;

            // The slot right after the last item shows the coming-soon board instead of an item.
            // With 6 items, slot 2 of page 1 (index 6) is that slot.
            if (specialShopDataCount == index) {
                specialItemRectTrs[i].gameObject.SetActive(false);
                infoObjs[i].SetActive(false);
                specialNameBoardObjs[i].SetActive(false);

                specialComingSoonObjs[i].SetActive(true);
                specialComingSoonBoardObjs[i].SetActive(true);
            } else {
                specialItemImages[i].sprite = specialItemSprites[index];
                infoTexts[i].text = DataIOUtil.GetSpecialShopInfoAbility(index);
                // Stored ability text carries a literal backslash followed by n, which is turned
                // into a real line break here.
                infoTexts[i].text = infoTexts[i].text.Replace("\\n", "\n");

                infoObjs[i].SetActive(true);
                infoBalloonObjs[i].SetActive(false);
                infoButtonObjs[i].SetActive(true);
                specialNameBoardObjs[i].SetActive(true);

                specialComingSoonObjs[i].SetActive(false);
                specialComingSoonBoardObjs[i].SetActive(false);

                specialItemRectTrs[i].gameObject.SetActive(true);
                // Equipped: full color, sunlight shown, names shown and no price button.
                if (DataIOUtil.GetSpecialShopDataByString((E.SPECIALSHOPDATA_TYPE)index).Equals("True")) {
                    specialItemRectTrs[i].SetParent(choiceRectTr);
                    priceButtonObjs[i].SetActive(false);
                    specialItemSunlightObjs[i].SetActive(true);
                    specialItemImages[i].color = Color.white;
                    specialUnlockNameTextObjs[i].SetActive(true);
                    specialLockNameTextObjs[i].SetActive(false);
                    specialName0Texts[i].text = DataIOUtil.GetSpecialName0(index);
                    specialName1Texts[i].text = DataIOUtil.GetSpecialName1(index);
                } else if (DataIOUtil.GetSpecialShopDataByString((E.SPECIALSHOPDATA_TYPE)index).Equals("False")) {
                    specialItemRectTrs[i].SetParent(noChoiceRectTr);
                    priceButtonObjs[i].SetActive(false);
                    specialItemSunlightObjs[i].SetActive(false);
                    specialItemImages[i].color = new Color32(150, 150, 150, 255);
                    specialUnlockNameTextObjs[i].SetActive(true);
                    specialLockNameTextObjs[i].SetActive(false);
                    specialName0Texts[i].text = DataIOUtil.GetSpecialName0(index);
                    specialName1Texts[i].text = DataIOUtil.GetSpecialName1(index);
                } else if (DataIOUtil.GetSpecialShopDataByString((E.SPECIALSHOPDATA_TYPE)index).Equals("Off")) {
                    specialItemRectTrs[i].SetParent(noChoiceRectTr);
                    priceButtonObjs[i].SetActive(true);
                    specialItemSunlightObjs[i].SetActive(false);
                    specialItemImages[i].color = new Color32(35, 35, 35, 255);
                    specialUnlockNameTextObjs[i].SetActive(false);
                    specialLockNameTextObjs[i].SetActive(true);
                    string moneyType = DataIOUtil.GetSpecialShopInfoMoneyType(index);
                    switch (moneyType) {
                        case "gold":
                            priceCoinImageObjs[i].SetActive(true);
                            specialPriceTexts[i].text = DataIOUtil.GetSpecialShopInfoMoneyValue(index);
                            break;
                        case "cash":
                            priceCoinImageObjs[i].SetActive(false);
                            specialPriceTexts[i].text = DataIOUtil.GetSpecialShopInfoMoneyValue(index);
                            break;
                    }



                }
            }
        }
    }

    public void ClickNextSpecial() {
        SFXManager.instance.SFXPlay(SFXManager.SFXType.ButtonClick);
    }

    public void ClickPrevSpecial() {
        SFXManager.instance.SFXPlay(SFXManager.SFXType.ButtonClick);
    }

    /// <summary>
    /// Buys the item in slot index (0 to 3) of the current page, so slot 2 on page 1 is costume 6.
    /// Gold items are paid and equipped here. Cash items are passed to IAPManager with their app
    /// store id, and this method changes no local state for them. Other money types do nothing.
    /// </summary>
    public void BuySpecialItem(int index) {
        int costumeIndex = specialShopPage * 4 + index;
        string moneyType = DataIOUtil.GetSpecialShopInfoMoneyType(costumeIndex);

        switch (moneyType) {
            case "gold":
                // int.Parse throws if the stored price text is not a whole number.
                int cost = int.Parse(DataIOUtil.GetSpecialShopInfoMoneyValue(costumeIndex));

                // With too few coins the kick sound plays and nothing changes. With 400 coins and
                // a cost of 500 the purchase stops here; with 800 coins the balance becomes 300.
                if (DataIOUtil.GetSaveDataByInt(E.SAVEDATA_TYPE.COIN) < cost) {
                    SFXManager.instance.SFXPlay(SFXManager.SFXType.Kick);
                    return;
                }

                int result = DataIOUtil.GetSaveDataByInt(E.SAVEDATA_TYPE.COIN) - cost;
                // Both the main UI counter and this shop's counter show the new balance before it
                // is saved.
                UIManager.instance.SetCoinText(result);
                coinText.text = string.Format("x {0}", result);
                DataIOUtil.SetSaveData(E.SAVEDATA_TYPE.COIN, result);
                SFXManager.instance.SFXPlay(SFXManager.SFXType.Gotcha);

                // Same unequip-then-equip sequence as BuyCashSpecialItem, keeping a single "True"
                // costume across both tables.
                switch (costumeType) {
                    case COSTUME_TYPE.SPECIAL:
                        DataIOUtil.SetSpecialShopData((E.SPECIALSHOPDATA_TYPE)curCostume, "False");
                        int originalPage = curCostume % 4;
                        specialItemRectTrs[originalPage].SetParent(noChoiceRectTr);
                        specialItemImages[originalPage].color = new Color32(150, 150, 150, 255);
                        specialItemSunlightObjs[originalPage].SetActive(false);
                        break;
                    case COSTUME_TYPE.NORMAL:
                        DataIOUtil.SetCostumeData((E.COSTUMEDATA_TYPE)curCostume, "False");
                        break;
                }

                curCostume = costumeIndex;
                costumeType = COSTUME_TYPE.SPECIAL;

                DataIOUtil.SetSpecialShopData((E.SPECIALSHOPDATA_TYPE)curCostume, "True");

                specialItemRectTrs[index].SetParent(choiceRectTr);
                specialItemImages[index].color = Color.white;
                specialItemSunlightObjs[index].SetActive(true);
                priceButtonObjs[index].SetActive(false);

                InitSpecialShop();

                playerAnimator.runtimeAnimatorController = specialPlayerControllers[curCostume];
                playerAnimator.Play("Idle", -1, 0f);
                shopPlayerAnimator.Play(specialPlayerStates[curCostume], -1, 0f);
                break;
            case "cash":
                IAPManager.CheckAlreadyOwnedCostume(DataIOUtil.GetSpecialShopInfoAppstoreId(costumeIndex));
                break;
        }
    }

    /// <summary>
    /// Blocks the back key and shows the loading overlay before asking IAPManager.BuyCostuemId to
    /// buy sku.
    /// </summary>
    public void BuySoomLaLogic(string sku) {
        PopupManager.instance.isBlockBackKey = true;
        UIManager.instance.loadingObj.SetActive(true);
        bool isSuccess = IAPManager.BuyCostuemId(sku);
    }

    /// <summary>
    /// Opens only the balloon at index and closes all others, so at most one info balloon is
    /// visible.
    /// </summary>
    public void ShowSpecialItemInfo(int index) {
        SFXManager.instance.SFXPlay(SFXManager.SFXType.ButtonClick);

        for (int i = 0; i < infoBalloonObjs.Length; ++i) {
            if (i == index) {
                infoBalloonObjs[i].SetActive(true);
            } else {
                infoBalloonObjs[i].SetActive(false);
            }
        }
    }

    public void CloseSpecialItemInfo(int index) {
        SFXManager.instance.SFXPlay(SFXManager.SFXType.ButtonClick);
        infoBalloonObjs[index].SetActive(false);
    }

    /// <summary>
    /// Handles a tap on special slot index. Every info balloon is closed first, even when the tap
    /// is then ignored.
    /// </summary>
    public void ClickSpecialItem(int index) {
        for (int i = 0; i < infoBalloonObjs.Length; ++i) {
            infoBalloonObjs[i].SetActive(false);
        }

        int costumeIndex = specialShopPage * 4 + index;

        // The coming-soon slot and anything past the item count are ignored, as is a tap on the
        // costume already equipped.
        if (costumeIndex >= specialShopDataCount) {
            return;
        }

        if (curCostume == costumeIndex && costumeType == COSTUME_TYPE.SPECIAL) {
            return;
        }

        // An unowned item goes through the purchase path. An owned one is equipped below with the
        // same unequip-then-equip sequence, without touching coins.
        if (DataIOUtil.GetSpecialShopDataByString((E.SPECIALSHOPDATA_TYPE)costumeIndex).Equals("Off")) {
            BuySpecialItem(index);
            return;
        }

        SFXManager.instance.SFXPlay(SFXManager.SFXType.ButtonClick);

        switch (costumeType) {
            case COSTUME_TYPE.SPECIAL:
                DataIOUtil.SetSpecialShopData((E.SPECIALSHOPDATA_TYPE)curCostume, "False");
                int originalPage = curCostume % 4;
                specialItemRectTrs[originalPage].SetParent(noChoiceRectTr);
                specialItemImages[originalPage].color = new Color32(150, 150, 150, 255);
                specialItemSunlightObjs[originalPage].SetActive(false);
                break;
            case COSTUME_TYPE.NORMAL:
                DataIOUtil.SetCostumeData((E.COSTUMEDATA_TYPE)curCostume, "False");
                break;
        }

        curCostume = costumeIndex;
        costumeType = COSTUME_TYPE.SPECIAL;

        DataIOUtil.SetSpecialShopData((E.SPECIALSHOPDATA_TYPE)curCostume, "True");

        specialItemRectTrs[index].SetParent(choiceRectTr);
        specialItemImages[index].color = Color.white;
        specialItemSunlightObjs[index].SetActive(true);

        InitSpecialShop();

        playerAnimator.runtimeAnimatorController = specialPlayerControllers[curCostume];
        playerAnimator.Play("Idle", -1, 0f);
        shopPlayerAnimator.Play(specialPlayerStates[curCostume], -1, 0f);
    }

    /// <summary>
    /// Draws the four uniform slots of uniformShopPage with the same page bounds and coming-soon
    /// rule as the special tab. Equipped uniforms show the select locker, owned ones an open
    /// locker, and unowned ones a closed door with the price. Every gotcha effect is hidden on
    /// redraw.
    /// </summary>
    void InitUniformShop() {
        if (uniformShopPage == 0) {
            uniformPrevButtonObj.SetActive(false);
        } else {
            uniformPrevButtonObj.SetActive(true);
        }

        int totalPages = (uniformShopDataCount - 1) / 4;
        if (uniformShopPage == totalPages) {
            uniformNextButtonObj.SetActive(false);
        } else {
            uniformNextButtonObj.SetActive(true);
        }

        for (int i = 0; i < 4; ++i) {
            int index = uniformShopPage * 4 + i;

            if (uniformShopDataCount == index) {
                uniformLockerObjs[i].SetActive(false);
                uniformSelectLockerObjs[i].SetActive(false);
                uniformComingSoonObjs[i].SetActive(true);
                normalNameBoardObjs[i].SetActive(false);
            } else {
                lockerCharacterImages[i].sprite = uniformItemSprites[index];
                selectLockerCharacterImages[i].sprite = uniformItemSprites[index];
                uniformComingSoonObjs[i].SetActive(false);
                uniformGotchaObjs[i].SetActive(false);
                normalNameBoardObjs[i].SetActive(true);
                if (DataIOUtil.GetCostumeDataByString((E.COSTUMEDATA_TYPE)index).Equals("True")) {
                    uniformSelectLockerObjs[i].SetActive(true);
                    uniformLockerObjs[i].SetActive(false);
                    normalUnlockNameTextObjs[i].SetActive(true);
                    normalLockNameTextObjs[i].SetActive(false);
                    normalName0Texts[i].text = DataIOUtil.GetNormalName0(index);
                    normalName1Texts[i].text = DataIOUtil.GetNormalName1(index);
                } else if (DataIOUtil.GetCostumeDataByString((E.COSTUMEDATA_TYPE)index).Equals("False")) {
                    uniformSelectLockerObjs[i].SetActive(false);
                    uniformLockerObjs[i].SetActive(true);
                    uniformLockerDoorObjs[i].SetActive(false);
                    normalUnlockNameTextObjs[i].SetActive(true);
                    normalLockNameTextObjs[i].SetActive(false);
                    normalName0Texts[i].text = DataIOUtil.GetNormalName0(index);
                    normalName1Texts[i].text = DataIOUtil.GetNormalName1(index);
                } else if (DataIOUtil.GetCostumeDataByString((E.COSTUMEDATA_TYPE)index).Equals("Off")) {
                    uniformSelectLockerObjs[i].SetActive(false);
                    uniformLockerObjs[i].SetActive(true);
                    uniformLockerDoorObjs[i].SetActive(true);
                    // All unowned uniforms show one shared price from save data, not a price per
                    // item.
                    uniformLockerPriceTexts[i].text = DataIOUtil.GetSaveDataByString(E.SAVEDATA_TYPE.COSTUMEPRICE);
                    normalUnlockNameTextObjs[i].SetActive(false);
                    normalLockNameTextObjs[i].SetActive(true);
                }
            }
        }
    }

    /// <summary>
    /// InitUniformShop hides these buttons at the page bounds, and that is what keeps
    /// uniformShopPage within range.
    /// </summary>
    public void ClickNextUniform() {
        SFXManager.instance.SFXPlay(SFXManager.SFXType.ButtonClick);
        uniformShopPage++;
        InitUniformShop();
    }

    public void ClickPrevUniform() {
        SFXManager.instance.SFXPlay(SFXManager.SFXType.ButtonClick);
        uniformShopPage--;
        InitUniformShop();
    }

    /// <summary>
    /// Tapping an unowned uniform buys and equips it in one step, and tapping an owned one just
    /// equips it. A tap on the uniform already equipped is ignored.
    /// </summary>
    public void ClickUniformItem(int index) {
        int costumeIndex = uniformShopPage * 4 + index;

        if (curCostume == costumeIndex && costumeType == COSTUME_TYPE.NORMAL) {
            return;
        }

        if (DataIOUtil.GetCostumeDataByString((E.COSTUMEDATA_TYPE)costumeIndex).Equals("Off")) {
            // The price is read before SetNextUniformPrice raises it, so the buyer pays the old
            // price. With 1000 coins and a price of 700, the balance becomes 300 and the next
            // price is 1000.
            if (DataIOUtil.GetSaveDataByInt(E.SAVEDATA_TYPE.COIN) < DataIOUtil.GetSaveDataByInt(E.SAVEDATA_TYPE.COSTUMEPRICE)) {
                SFXManager.instance.SFXPlay(SFXManager.SFXType.Kick);
                return;
            }

            int result = DataIOUtil.GetSaveDataByInt(E.SAVEDATA_TYPE.COIN) - DataIOUtil.GetSaveDataByInt(E.SAVEDATA_TYPE.COSTUMEPRICE);
            DataIOUtil.SetSaveData(E.SAVEDATA_TYPE.COIN, result);

            UIManager.instance.SetCoinText(result);
            coinText.text = string.Format("x {0}", result);

            // InitUniformShop below hides every gotcha object. The coroutine's 0.2 second delay
            // lets the effect appear after that redraw, and it hides again 1.3 seconds later.
            StartCoroutine(CoSetActiveFalseEffect(uniformGotchaObjs[index]));
            SFXManager.instance.SFXPlay(SFXManager.SFXType.Gotcha);

            SetNextUniformPrice();
        }

        SFXManager.instance.SFXPlay(SFXManager.SFXType.ButtonClick);

        // A previous special costume is only marked "False" in storage, without slot visuals,
        // because the special panel is hidden and is redrawn from storage when its tab opens.
        switch (costumeType) {
            case COSTUME_TYPE.SPECIAL:
                DataIOUtil.SetSpecialShopData((E.SPECIALSHOPDATA_TYPE)curCostume, "False");
                break;
            case COSTUME_TYPE.NORMAL:
                DataIOUtil.SetCostumeData((E.COSTUMEDATA_TYPE)curCostume, "False");
                break;
        }

        curCostume = costumeIndex;
        costumeType = COSTUME_TYPE.NORMAL;

        // Saving the new uniform as "True" after clearing the old one keeps exactly one equipped
        // costume across both tables.
        DataIOUtil.SetCostumeData((E.COSTUMEDATA_TYPE)curCostume, "True");

        InitUniformShop();

        playerAnimator.runtimeAnimatorController = normalPlayerControllers[curCostume];
        playerAnimator.Play("Idle", -1, 0f);
        shopPlayerAnimator.Play(normalPlayerStates[curCostume], -1, 0f);
    }

    /// <summary>
    /// Same layout rules as the uniform tab but with eight slots per page. With 7 balls the last
    /// page is 6 / 8 = 0, so both buttons stay hidden. Owned balls are tinted grey (200), the
    /// equipped one shows the check, and unowned ones show a door and the shared price.
    /// </summary>
    void InitBallShop() {
        if (ballShopPage == 0) {
            ballPrevButtonObj.SetActive(false);
        } else {
            ballPrevButtonObj.SetActive(true);
        }

        int totalPages = (ballShopDataCount - 1) / 8;
        if (ballShopPage == totalPages) {
            ballNextButtonObj.SetActive(false);
        } else {
            ballNextButtonObj.SetActive(true);
        }

        for (int i = 0; i < 8; ++i) {
            int index = ballShopPage * 8 + i;

            if (ballShopDataCount == index) {
                ballLockerObjs[i].SetActive(false);
                ballComingSoonObjs[i].SetActive(true);
            } else {
                lockerBallImages[i].sprite = ballItemSprites[index];
                ballGotchaObjs[i].SetActive(false);
                ballComingSoonObjs[i].SetActive(false);

                if (DataIOUtil.GetBallShopDataByString((E.BALLSHOPDATA_TYPE)index).Equals("True")) {
                    ballLockerObjs[i].SetActive(true);
                    ballCheckObjs[i].SetActive(true);
                    ballLockerDoorObjs[i].SetActive(false);
                    lockerBallImages[i].color = Color.white;
                } else if (DataIOUtil.GetBallShopDataByString((E.BALLSHOPDATA_TYPE)index).Equals("False")) {
                    ballLockerObjs[i].SetActive(true);
                    ballCheckObjs[i].SetActive(false);
                    ballLockerDoorObjs[i].SetActive(false);
                    lockerBallImages[i].color = new Color32(200, 200, 200, 255);
                } else if (DataIOUtil.GetBallShopDataByString((E.BALLSHOPDATA_TYPE)index).Equals("Off")) {
                    ballLockerObjs[i].SetActive(true);
                    ballCheckObjs[i].SetActive(false);
                    ballLockerDoorObjs[i].SetActive(true);
                    lockerBallImages[i].color = Color.white;
                    ballLockerPriceTexts[i].text = DataIOUtil.GetSaveDataByString(E.SAVEDATA_TYPE.BALLPRICE);
                }
            }
        }
    }

    /// <summary>
    /// Page bounds are kept by InitBallShop hiding these buttons on the first and last page.
    /// </summary>
    public void ClickNextBall() {
        SFXManager.instance.SFXPlay(SFXManager.SFXType.ButtonClick);
        ballShopPage++;
        InitBallShop();
    }
    public void ClickPrevBall() {
        SFXManager.instance.SFXPlay(SFXManager.SFXType.ButtonClick);
        ballShopPage--;
        InitBallShop();
    }

    /// <summary>
    /// Buys the ball in slot index of the current page if it is "Off", then equips it. With eight
    /// per page, slot 3 on page 1 is ball 11. Tapping the equipped ball does nothing.
    /// </summary>
    public void ClickBallItem(int index) {
        int ballIndex = ballShopPage * 8 + index;

        if (curBall == ballIndex) {
            return;
        }

        if (DataIOUtil.GetBallShopDataByString((E.BALLSHOPDATA_TYPE)ballIndex).Equals("Off")) {
            // Same pay-the-old-price order as uniforms. With 1200 coins and a price of 1000, the
            // balance becomes 200 and the next price is 1500.
            if (DataIOUtil.GetSaveDataByInt(E.SAVEDATA_TYPE.COIN) < DataIOUtil.GetSaveDataByInt(E.SAVEDATA_TYPE.BALLPRICE)) {
                SFXManager.instance.SFXPlay(SFXManager.SFXType.Kick);
                return;
            }

            int result = DataIOUtil.GetSaveDataByInt(E.SAVEDATA_TYPE.COIN) - DataIOUtil.GetSaveDataByInt(E.SAVEDATA_TYPE.BALLPRICE);
            DataIOUtil.SetSaveData(E.SAVEDATA_TYPE.COIN, result);

            UIManager.instance.SetCoinText(result);
            coinText.text = string.Format("x {0}", result);

            // The gotcha is shown at once, set active again by the coroutine after 0.2 seconds,
            // then hidden 1.3 seconds later. No redraw follows in this method.
            ballGotchaObjs[index].SetActive(true);
            StartCoroutine(CoSetActiveFalseEffect(ballGotchaObjs[index]));
            SFXManager.instance.SFXPlay(SFXManager.SFXType.Gotcha);

            SetNextBallPrice();
        }

        SFXManager.instance.SFXPlay(SFXManager.SFXType.ButtonClick);

        // The previous ball is unequipped in storage, and its slot, curBall % 8, loses the check
        // and turns grey.
        DataIOUtil.SetBallShopData((E.BALLSHOPDATA_TYPE)curBall, "False");

        int originalPage = curBall % 8;
        ballCheckObjs[originalPage].SetActive(false);
        lockerBallImages[originalPage].color = new Color32(200, 200, 200, 255);

        curBall = ballIndex;

        DataIOUtil.SetBallShopData((E.BALLSHOPDATA_TYPE)curBall, "True");

        ballLockerDoorObjs[index].SetActive(false);
        ballCheckObjs[index].SetActive(true);
        lockerBallImages[index].color = Color.white;

        // The in-game ball restarts at Idle with the new controller, and BallEffectManager gets
        // the new index so the effect matches.
        ballAnimator.runtimeAnimatorController = ballControllers[curBall];
        ballAnimator.Play("Idle", -1, 0f);
        shopBallAnimator.Play(ballStates[curBall], -1, 0f);

        BallEffectManager.instance.SetBallEffect(curBall);
    }

    /// <summary>
    /// Each tab click updates the tab art, moves the page buttons under the active holder, shows
    /// one panel and redraws it from storage.
    /// </summary>
    public void ClickSpecialTap() {
        SFXManager.instance.SFXPlay(SFXManager.SFXType.ButtonClick);
        curTapType = TAP_TYPE.SPECIAL;
        SetTap();
        SetParentPageButton();
        specialShopObj.SetActive(true);
        uniformShopObj.SetActive(false);
        ballShopObj.SetActive(false);
        InitSpecialShop();
    }

    public void ClickUniformTap() {
        SFXManager.instance.SFXPlay(SFXManager.SFXType.ButtonClick);
        curTapType = TAP_TYPE.UNIFORM;
        SetTap();
        SetParentPageButton();
        specialShopObj.SetActive(false);
        uniformShopObj.SetActive(true);
        ballShopObj.SetActive(false);
        InitUniformShop();
    }

    public void ClickBallTap() {
        // Opening the ball tab resets the easter egg tap count, so the ten-tap sequence starts
        // over.
        easterEggUnlockCount = 0;

        SFXManager.instance.SFXPlay(SFXManager.SFXType.ButtonClick);
        curTapType = TAP_TYPE.BALL;
        SetTap();
        SetParentPageButton();
        specialShopObj.SetActive(false);
        uniformShopObj.SetActive(false);
        ballShopObj.SetActive(true);
        InitBallShop();
    }

    /// <summary>
    /// Relies on onTapObjs and offTapObjs having at least ENUM_LENGTH entries in TAP_TYPE order.
    /// </summary>
    void SetTap() {
        for (int i = 0; i < (int)TAP_TYPE.ENUM_LENGTH; ++i) {
            if (i == (int)curTapType) {
                onTapObjs[i].SetActive(true);
                offTapObjs[i].SetActive(false);
            } else {
                onTapObjs[i].SetActive(false);
                offTapObjs[i].SetActive(true);
            }
        }
    }

    /// <summary>
    /// Raises the shared uniform price one step: 300, 700, 1000, then by 500 up to 4500. A price of
    /// 4500, or any value not on this ladder, stays as it is. Every locker price text is refreshed
    /// afterwards.
    /// </summary>
    void SetNextUniformPrice() {
        switch (DataIOUtil.GetSaveDataByInt(E.SAVEDATA_TYPE.COSTUMEPRICE)) {
            case 300:
                DataIOUtil.SetSaveData(E.SAVEDATA_TYPE.COSTUMEPRICE, 700);
                break;
            case 700:
                DataIOUtil.SetSaveData(E.SAVEDATA_TYPE.COSTUMEPRICE, 1000);
                break;
            case 1000:
                DataIOUtil.SetSaveData(E.SAVEDATA_TYPE.COSTUMEPRICE, 1500);
                break;
            case 1500:
                DataIOUtil.SetSaveData(E.SAVEDATA_TYPE.COSTUMEPRICE, 2000);
                break;
            case 2000:
                DataIOUtil.SetSaveData(E.SAVEDATA_TYPE.COSTUMEPRICE, 2500);
                break;
            case 2500:
                DataIOUtil.SetSaveData(E.SAVEDATA_TYPE.COSTUMEPRICE, 3000);
                break;
            case 3000:
                DataIOUtil.SetSaveData(E.SAVEDATA_TYPE.COSTUMEPRICE, 3500);
                break;
            case 3500:
                DataIOUtil.SetSaveData(E.SAVEDATA_TYPE.COSTUMEPRICE, 4000);
                break;
            case 4000:
                DataIOUtil.SetSaveData(E.SAVEDATA_TYPE.COSTUMEPRICE, 4500);
                break;
        }

        for (int i = 0; i < uniformLockerPriceTexts.Length; ++i) {
            uniformLockerPriceTexts[i].text = DataIOUtil.GetSaveDataByString(E.SAVEDATA_TYPE.COSTUMEPRICE);
        }
    }

    /// <summary>
    /// Raises the shared ball price by 500 per purchase, from 500 up to 3500, where it stops.
    /// Values not on the ladder are left unchanged. Every ball price text is refreshed afterwards.
    /// </summary>
    void SetNextBallPrice() {
        switch (DataIOUtil.GetSaveDataByInt(E.SAVEDATA_TYPE.BALLPRICE)) {
            case 500:
                DataIOUtil.SetSaveData(E.SAVEDATA_TYPE.BALLPRICE, 1000);
                break;
            case 1000:
                DataIOUtil.SetSaveData(E.SAVEDATA_TYPE.BALLPRICE, 1500);
                break;
            case 1500:
                DataIOUtil.SetSaveData(E.SAVEDATA_TYPE.BALLPRICE, 2000);
                break;
            case 2000:
                DataIOUtil.SetSaveData(E.SAVEDATA_TYPE.BALLPRICE, 2500);
                break;
            case 2500:
                DataIOUtil.SetSaveData(E.SAVEDATA_TYPE.BALLPRICE, 3000);
                break;
            case 3000:
                DataIOUtil.SetSaveData(E.SAVEDATA_TYPE.BALLPRICE, 3500);
                break;
        }

        for (int i = 0; i < ballLockerPriceTexts.Length; ++i) {
            ballLockerPriceTexts[i].text = DataIOUtil.GetSaveDataByString(E.SAVEDATA_TYPE.BALLPRICE);
        }
    }

    /// <summary>
    /// Moves the active tab's prev/next buttons under activePageButtonRectTr and returns the others
    /// to their own holders, so only one set sits in the shared spot.
    /// </summary>
    void SetParentPageButton() {
        switch (curTapType) {
            case TAP_TYPE.SPECIAL:
                specialPrevButtonObj.transform.SetParent(activePageButtonRectTr);
                specialNextButtonObj.transform.SetParent(activePageButtonRectTr);
                uniformPrevButtonObj.transform.SetParent(uniformPageButtonRectTr);
                uniformNextButtonObj.transform.SetParent(uniformPageButtonRectTr);
                ballPrevButtonObj.transform.SetParent(ballPageButtonRectTr);
                ballNextButtonObj.transform.SetParent(ballPageButtonRectTr);
                break;
            case TAP_TYPE.UNIFORM:
                specialPrevButtonObj.transform.SetParent(specialPageButtonRectTr);
                specialNextButtonObj.transform.SetParent(specialPageButtonRectTr);
                uniformPrevButtonObj.transform.SetParent(activePageButtonRectTr);
                uniformNextButtonObj.transform.SetParent(activePageButtonRectTr);
                ballPrevButtonObj.transform.SetParent(ballPageButtonRectTr);
                ballNextButtonObj.transform.SetParent(ballPageButtonRectTr);
                break;
            case TAP_TYPE.BALL:
                specialPrevButtonObj.transform.SetParent(specialPageButtonRectTr);
                specialNextButtonObj.transform.SetParent(specialPageButtonRectTr);
                uniformPrevButtonObj.transform.SetParent(uniformPageButtonRectTr);
                uniformNextButtonObj.transform.SetParent(uniformPageButtonRectTr);
                ballPrevButtonObj.transform.SetParent(activePageButtonRectTr);
                ballNextButtonObj.transform.SetParent(activePageButtonRectTr);
                break;
        }
    }

    /// <summary>
    /// Shows obj after 0.2 real seconds and hides it 1.3 seconds later. The timing uses
    /// WaitForRealSeconds, so a zero timeScale does not stall it.
    /// </summary>
    IEnumerator CoSetActiveFalseEffect(GameObject obj) {
        yield return StartCoroutine(WaitForRealSeconds(0.2f));
        obj.SetActive(true);
        yield return StartCoroutine(WaitForRealSeconds(1.3f));
        obj.SetActive(false);
    }

    // ------------------------------------------------------------
    // easter egg
    // ------------------------------------------------------------
    public void EasterEggClick() {
        // The first tap opens a five-second window. Taps after the window closes keep counting but
        // cannot unlock anything until the ball tab resets the count.
        if (easterEggUnlockCount == 0)
            StartEasterEggChecking();

        easterEggUnlockCount++;

        // Needs ten taps while the window is open and the EASTEREGGUNLOCK flag still "False". The
        // flag is set to "True" at the end, so the reward is given only once.
        if (easterEggUnlockCount >= 10 && isChecking && DataIOUtil.GetSaveDataByString(E.SAVEDATA_TYPE.EASTEREGGUNLOCK).Equals("False")) {
            SFXManager.instance.SFXPlay(SFXManager.SFXType.Gotcha);

            // If BALL1 is still unowned, it is equipped for free with the same unequip-then-equip
            // steps as ClickBallItem, and the shared ball price still steps up. Otherwise the
            // player gets 500 coins instead.
            if (DataIOUtil.GetBallShopDataByString(E.BALLSHOPDATA_TYPE.BALL1).Equals("Off")) {
                int ballIndex = ballShopPage * 8 + 1;

                DataIOUtil.SetBallShopData((E.BALLSHOPDATA_TYPE)curBall, "False");

                int originalPage = curBall % 8;
                ballCheckObjs[originalPage].SetActive(false);
                lockerBallImages[originalPage].color = new Color32(200, 200, 200, 255);

                curBall = ballIndex;

                DataIOUtil.SetBallShopData((E.BALLSHOPDATA_TYPE)curBall, "True");

                ballLockerDoorObjs[1].SetActive(false);
                ballCheckObjs[1].SetActive(true);
                lockerBallImages[1].color = Color.white;

                ballAnimator.runtimeAnimatorController = ballControllers[curBall];
                ballAnimator.Play("Idle", -1, 0f);
                shopBallAnimator.Play(ballStates[curBall], -1, 0f);

                BallEffectManager.instance.SetBallEffect(curBall);

                SetNextBallPrice();
            } else {
                int result = DataIOUtil.GetSaveDataByInt(E.SAVEDATA_TYPE.COIN) + 500;
                DataIOUtil.SetSaveData(E.SAVEDATA_TYPE.COIN, result);

                UIManager.instance.SetCoinText(result);
                coinText.text = string.Format("x {0}", result);
            }

            // The ADVANCE_RESERVATION popup opens in both cases, before the flag is saved.
            PopupManager.instance.OpenPopup(PopupManager.PopupType.ADVANCE_RESERVATION);
            DataIOUtil.SetSaveData(E.SAVEDATA_TYPE.EASTEREGGUNLOCK, "True");
        }
    }

    /// <summary>
    /// The coroutine is started by name so that StopCoroutine with the same name can stop a running
    /// window. Restarting gives a fresh five seconds.
    /// </summary>
    void StartEasterEggChecking() {
        StopCoroutine("CoEasterEggChecking");
        StartCoroutine("CoEasterEggChecking");
    }

    IEnumerator CoEasterEggChecking() {
        isChecking = true;
        yield return StartCoroutine(WaitForRealSeconds(5f));
        isChecking = false;
    }

    /// <summary>
    /// Compares against Time.realtimeSinceStartup and yields one frame per check, so it keeps
    /// running when Time.timeScale is 0.
    /// </summary>
    IEnumerator WaitForRealSeconds(float time) {
        float start = Time.realtimeSinceStartup;
        while (Time.realtimeSinceStartup < start + time) {
            yield return null;
        }
    }

    /// <summary>
    /// Clears the static reference so callers do not reach a destroyed shop through instance.
    /// </summary>
    void OnDestroy() {
        instance = null;
    }
}
