using UnityEngine;
using System.Collections;
using System.Collections.Generic;

/// <summary>
/// 스테이지 진행: R_StageData 한 행이 한 스테이지, 패턴 그룹에서 무작위 패턴으로 적을 내보내고 마지막에 보스.
/// </summary>
public class EnemyManager : MonoBehaviour
{
    public static EnemyManager instance;

    public EnemyStat[] enemyStats;  // Middle, Top, Bottom 풀
    public EnemyStat[] bossStats;   // Boss1 ~ Boss4

    public float cha1Speed; // Bottom
    public float cha2Speed; // Middle
    public float cha3Speed; // Top

    public int curStage;

    // 그룹 번호 -> 패턴 행들
    private Dictionary<int, List<Hashtable>> patternDic = new Dictionary<int, List<Hashtable>>();

    void Awake()
    {
        instance = this;
    }

    public void InitializeData()
    {
        patternDic.Clear();
        // Pattern rows are grouped in file order, keyed by group number.
        for (int i = 0; i < DataIOUtil.GetPatternDataCount(); i++)
        {
            int group = DataIOUtil.GetPatternGroup(i);
            if (!patternDic.ContainsKey(group)) patternDic[group] = new List<Hashtable>();
            patternDic[group].Add(DataIOUtil.GetPatternHashtable(i));
        }
        curStage = 0;
    }

    /// <summary>
    /// 게임 시작과 보스 처치 때 호출. 마지막 행 이후로는 마지막 스테이지를 반복한다.
    /// </summary>
    public void StartStage()
    {
        // Music returns to the base track only after a boss, not at the first start.
        if (curStage > 0)
            BGMManager.instance.BGMPlay(BGMManager.BGMType.BOSS_TO_BASE);

        curStage++;
        // Stage 1 reads row 0. Past the last row it stays there: with 5 rows, stage 7 reads row 4.
        Hashtable stage = DataIOUtil.GetStageHashtable(Mathf.Min(curStage, DataIOUtil.GetStageDataCount()) - 1);
        cha1Speed = float.Parse(stage["cha1_speed"].ToString());
        cha2Speed = float.Parse(stage["cha2_speed"].ToString());
        cha3Speed = float.Parse(stage["cha3_speed"].ToString());

        // Stopped by name first, so a boss kill during spawning never leaves two spawners running;
        // the string form of StartCoroutine is what makes the named stop work.
        StopCoroutine("CoSpawnStage");
        StartCoroutine("CoSpawnStage", stage);
    }

    IEnumerator CoSpawnStage(Hashtable stage)
    {
        List<Hashtable> patterns = patternDic[int.Parse(stage["pattern_group"].ToString())];
        int patternCount = int.Parse(stage["pattern_count"].ToString());

        for (int i = 0; i < patternCount; i++)
        {
            // Each pattern is drawn at random, and repeats are allowed.
            Hashtable pattern = patterns[Random.Range(0, patterns.Count)];
            float interval = float.Parse(pattern["interval"].ToString());
            foreach (string type in pattern["enemies"].ToString().Split(','))
            {
                // With no free enemy of that type this one is skipped, but the interval is still
                // waited.
                EnemyStat enemy = GetFreeEnemy(enemyStats, type);
                if (enemy != null) enemy.EnemySpawn();
                yield return new WaitForSeconds(interval);
            }
        }

        // The boss comes after every pattern; if it is still in use, none appears.
        EnemyStat boss = GetFreeEnemy(bossStats, stage["boss"].ToString());
        if (boss != null)
        {
            boss.EnemySpawn(int.Parse(stage["boss_hp"].ToString()));
            BGMManager.instance.BGMPlay(BGMManager.BGMType.BOSS);
        }
    }

    // 사용 중이 아닌 해당 타입의 적
    EnemyStat GetFreeEnemy(EnemyStat[] pool, string type)
    {
        for (int i = 0; i < pool.Length; i++)
        {
            // Matches the enum name exactly as the data spells it.
            if (!pool[i].isUse && pool[i].enemyType.ToString() == type) return pool[i];
        }
        return null;
    }

    void OnDestroy()
    {
        instance = null;
    }
}
