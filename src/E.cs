/*
 * Enums that name the keys and choices used across the game: save slots, costumes, shop items,
 * balls, boosts and text entries. DataIOUtil and the scene classes take them as arguments.
 */
using UnityEngine;
using UnityEngine.UI;

public class E
{
    /// <summary>
    /// Members take the values 0 to 19 in declared order. LogoSceneChange copies old save rows 0 to
    /// 13 into HIGHSCORE through RATINGSHOW, whose values equal those row numbers.
    /// </summary>
    public enum SAVEDATA_TYPE
    {
        HIGHSCORE,
        SOUNDONOFF,
        DEAD,
        DEADFRONT,
        DEADBACK,
        DRIBBLE,
        SHOOT,
        KILLBOSS1,
        KILLBOSS2,
        KILLBOSS3,
        KILLBOSS4,
        TUTORIAL,
        HIGHPERFECT,
        RATINGSHOW,
        COIN,
        COSTUMEPRICE,
        NOADS, //  광고제거
        RECHARGETIME,
        BALLPRICE,
        EASTEREGGUNLOCK
    };

    public enum COSTUMEDATA_TYPE
    {
        NORMAL,
        GERMANY,
        ITALY,
        BRAZIL,
        COTE,
        KOREA,
        ARGEN,
        DORT,
        INTER,
        HYUNDAI,
        MEXICO
    };

    public enum SPECIALSHOPDATA_TYPE
    {
        MANAGER, //  감독
        SUPERSAIYAN, //  슈퍼사이어인
        DEVILEATER, //  데빌이터
        PERGUSON //  퍼거슨 감독
    };

    public enum BALLSHOPDATA_TYPE
    {
        NORMAL,
        BALL1,
        BALL2,
        BALL3,
        BALL4,
        BALL5,
        BALL6
    };

    public enum BOOST_TYPE
    {
        BOSS_CLEAR_BONUS,
        START_COMBO,
        PERFECT_SHIELD,
        SCORE_BONUS,
        REVIVAL,
        /// <summary>
        /// MAX sits last, so its value, 5, equals the count of boosts declared before it.
        /// </summary>
        MAX
    };

    public enum BALL_TYPE
    {
        BASIC
    };

    /// <summary>
    /// Values are set by hand and start at 1, so no member has the default value 0.
    /// </summary>
    public enum COSTUME_TYPE
    {
        SUPER_SAIYAN = 1,
        OVERHEAD = 2
    };

    public enum TEXTDATA_TYPE
    {
        LOADING,
        EXITPOPUPTITLE,
        EXITPOPUPCONTENT,
        RATINGPOPUPTITLE,
        RATINGPOPUPCONTENT,
        RATINGDONEPOPUPTITLE,
        RATINGDONEPOPUPCONTENT,
        ANSWER1,
        ANSWER2,
        ANSWER3,
        ANSWER4,
        FIRSTDOWNLOAD,
        UPDATEDOWNLOAD,
        LOCALNOTI,
        TUTORIALTITLE,
        TUTORIALCONTENT1,
        TUTORIALCONTENT2,
        CREDIT1,
        CREDIT2,
        GAMECENTERLOGINTITLE,
        GAMECENTERLOGINCONTENT
    };

    /// <summary>
    /// Its thirteen members line up with rows 0 to 12 of the old costume table that LogoSceneChange
    /// reads: COIN and PRICE for rows 0 and 1, and COSTUME0 onward for rows 2 to 12.
    /// </summary>
    public enum COSTUMEDATATYPE
    {
        COIN,
        PRICE,
        COSTUME0,
        COSTUME1,
        COSTUME2,
        COSTUME3,
        COSTUME4,
        COSTUME5,
        COSTUME6,
        COSTUME7,
        COSTUME8,
        COSTUME9,
        COSTUME10,
    };
}
