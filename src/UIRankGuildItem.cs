/*
 * Renders one row of the guild leaderboard. The list supplies only an int index, and the row is
 * read from HRankManager.guildRankingData at render time. Ranks 1 to 3 get their own colour and
 * mark; every other rank gets one shared colour and no mark. A null entry leaves the row as it
 * was.
 */
using UnityEngine;
using UnityEngine.UI;

public class UIRankGuildItem : DynamicInfinityItem
{
    public Text m_TxtRank;
    public Text m_TxtName;
    public Text m_TxtCash;

    public GameObject[] mark;

    private HRankManager.RankData rankingData;

    /// <summary>
    /// Indices 0 to 2 colour ranks 1 to 3; index 3 colours every lower rank.
    /// </summary>
    private Color[] rankColors = new Color[] {
        new Color(255 / 255f, 50 / 255f, 55 / 255f),
        new Color(234 / 255f, 124 / 255f, 21 / 255f),
        new Color(198 / 255f, 122 / 255f, 51 / 255f),
        new Color(102 / 255f, 65 / 255f, 46 / 255f),
    };

    void Start()
    {
    }

    protected override void OnRenderer()
    {
        base.OnRenderer();
        rankingData = Singleton<HRankManager>.Instance.guildRankingData;
        int idx = GetData<int>();
        // The object is named after its index.
        gameObject.name = idx.ToString();
        HRankManager.RankItem data = rankingData.ranking_list[idx];
        if (data == null)
        {
            return;
        }

        // For example, rank 2 takes rankColors[1], and only mark[1] is active.
        if (data.rank <= 3)
        {
            m_TxtRank.color = rankColors[data.rank - 1];
            for (int i = 0; i < 3; i++)
            {
                mark[i].SetActive(data.rank.Equals(i + 1));
            }
        }
        else
        {
            m_TxtRank.color = rankColors[3];
            for (int i = 0; i < 3; i++)
            {
                mark[i].SetActive(false);
            }
        }

        m_TxtRank.text = data.rank.ToString();
        // A guild without extrasData shows an empty name.
        m_TxtName.text = data.extrasData == null ? string.Empty : data.extrasData.name;
        m_TxtCash.text = data.value.ToString();
    }
}
