/*
 * Reads the score leaderboard through Unity's Social API in two coroutines that wait frame by
 * frame, first for sign-in and then for LoadScores. CoLoadLocalUserScore fetches the player's own
 * entry and keeps it in localUserScore. CoGetRankedScore loads six rows around a given rank and
 * returns the players above and below it, grouped by score. Both raise a StaticContainer flag when
 * they start, and Awake publishes the component as instance.
 */
using UnityEngine;
using UnityEngine.SocialPlatforms;
using System.Collections;
using System.Collections.Generic;

/// <summary>
/// 리더보드에서 내 점수와 내 주변 순위를 불러온다.
/// </summary>
public class GameCenterManager : MonoBehaviour
{
    public static GameCenterManager instance;
    public static IScore localUserScore;

    // PlayGameCenter.ReportScore 가 SCORE 로 쓰는 리더보드
    private const string SCORE_LEADERBOARD_ID = "YOUR_LEADERBOARD_ID_SCORE";
    private const int ROW_COUNT = 6;    // 랭킹 팝업 줄 수 (나 포함)
    /// <summary>
    /// Caps the rows above the player, so with ROW_COUNT 6 at least two rows are left for players
    /// below.
    /// </summary>
    private const int MAX_HIGH_COUNT = 3;

    void Awake()
    {
        instance = this;
    }

    public IEnumerator CoLoadLocalUserScore(System.Action<bool, IScore> callback)
    {
        StaticContainer.isConnectingScore = true;
        // The wait has no limit, so the callback is only reached once the user is signed in.
        while (!Social.localUser.authenticated)
        {
            yield return null;
        }

        ILeaderboard board = CreateBoard(1, 1);
        bool? result = null;
        // LoadScores answers through a callback, so result stays null until that fires, and the
        // loop below checks it once per frame.
        board.LoadScores(success => result = success);
        while (result == null)
        {
            yield return null;
        }

        localUserScore = board.localUserScore;
        // Success needs both a good load and a score for the user, but localUserScore is stored
        // even when the load fails.
        callback(result.Value && localUserScore != null, localUserScore);
    }

    /// <summary>
    /// 위로 최대 3명, 아래로는 나를 포함해 6줄이 되도록 채운다. 키는 점수, 값은 그 점수의 기록들.
    /// </summary>
    public IEnumerator CoGetRankedScore(int rank, System.Action<Dictionary<int, List<IScore>>, Dictionary<int, List<IScore>>> callback)
    {
        StaticContainer.isConnectingRank = true;
        // Without sign-in, or with a rank below 1, the callback gets two nulls at once.
        if (!Social.localUser.authenticated || rank < 1)
        {
            callback(null, null);
            yield break;
        }

        // Starts up to three ranks above the player: rank 2 gives from 1, and rank 10 gives from
        // 7, so ranks 7 to 12 load.
        int from = Mathf.Max(1, rank - MAX_HIGH_COUNT);
        ILeaderboard board = CreateBoard(from, ROW_COUNT);
        bool? result = null;
        board.LoadScores(success => result = success);
        while (result == null)
        {
            yield return null;
        }

        if (!result.Value)
        {
            callback(null, null);
            yield break;
        }

        // 점수는 순위 순서로 온다
        string myId = board.localUserScore != null ? board.localUserScore.userID : null;
        // The player's own entry is dropped by userID, and the rest are split against the rank
        // argument, not the loaded score's rank.
        List<IScore> high = new List<IScore>(), low = new List<IScore>();
        foreach (IScore score in board.scores)
        {
            if (score.userID == myId) continue;
            if (score.rank < rank) high.Add(score);
            else low.Add(score);
        }
        // The list is in rank order, so removing from the front keeps the three ranks closest
        // above.
        if (high.Count > MAX_HIGH_COUNT) high.RemoveRange(0, high.Count - MAX_HIGH_COUNT);
        // One row is kept for the player, so with 3 above there are 6-1-3 = 2 rows below, and the
        // first two in order are kept.
        int lowMax = ROW_COUNT - 1 - high.Count;
        if (low.Count > lowMax) low.RemoveRange(lowMax, low.Count - lowMax);
        callback(ToDictionary(high), ToDictionary(low));
    }

    ILeaderboard CreateBoard(int from, int count)
    {
        ILeaderboard board = Social.CreateLeaderboard();
        board.id = SCORE_LEADERBOARD_ID;
        board.userScope = UserScope.Global;
        board.range = new Range(from, count);
        return board;
    }

    static Dictionary<int, List<IScore>> ToDictionary(List<IScore> scores)
    {
        var dic = new Dictionary<int, List<IScore>>();
        foreach (IScore score in scores)
        {
            // Scores are grouped by their value cast to int, so tied players share one list in
            // arrival order.
            int key = (int)score.value;
            if (!dic.ContainsKey(key)) dic[key] = new List<IScore>();
            dic[key].Add(score);
        }
        return dic;
    }
}
