/*
 * Fills one row of an ally popularity ranking, with the bar sized against the top-ranked ally's
 * rate.
 */
using UnityEngine;

public class PopularAllyRankUnit : MonoBehaviour {
    public UILabel      m_Rank;
    public CharIcon     m_Icon;
    public UILabel      m_AllyName;
    public UISprite     m_Progress;
    public UILabel      m_Rate;

    public void SetData(AllyCharacterInfo info, int rank, float rate, float rank1_rate) {
        m_Rank.text = rank.ToString();
        m_Icon.SetAlly(info);
        m_AllyName.text = info.Name;
        // Scales the current width, so SetData should run once per row: width 400, rate 0.2 and
        // rank1_rate 0.5 give 160. rank1_rate must be non-zero.
        m_Progress.width = (int)(m_Progress.width * (rate / rank1_rate));
        // rate is a fraction, so 0.1234 shows as "12.34%".
        m_Rate.text = (rate * 100f).ToString("F2") + '%';
    }
}
