/*
 * Fills a compact character summary: element background and icon, job name and icon, class label,
 * level, nickname and grade stars. Two overloads adapt a CStatus or an AllyCharacterInfo into the
 * six-argument SetActorInfo, which does the work. Every widget except the nickname label is
 * optional and skipped when unassigned.
 */
using UnityEngine;

public class ActorSimpleInfo : MonoBehaviour
{
    public UILabel m_lblSpecies;
    public UISprite m_sprJob;
    public UILabel m_lblJob;
    public UISprite m_AttributeSprite;
    public UISprite m_AttributeBG;
    public UILabel m_LevelLabel;
    public UILabel m_NickNameLabel;
    public UISprite m_GradeStar;
    public UIGrid m_GridStar;

    /// <summary>
    /// Matches the element case-insensitively. Only fire, water and tree change the background; any
    /// other value, including null or empty, keeps the current sprite.
    /// </summary>
    public virtual void SetAttributeBg(string attr)
    {
        if (m_AttributeBG == null)
            return;
        if (!string.IsNullOrEmpty(attr))
        {
            switch (attr.ToLower())
            {
                case "fire": m_AttributeBG.spriteName = "bg_cha_info_r"; break;
                case "water": m_AttributeBG.spriteName = "bg_cha_info_b"; break;
                case "tree": m_AttributeBG.spriteName = "bg_cha_info_g"; break;
            }
        }
    }

    public virtual void SetActorInfo(CStatus stat)
    {
        if (stat == null)
            return;
        SetActorInfo(stat.ATTR, stat.JOB, stat.LV, stat.CLASS, stat.NAME, stat.GRADE);
    }

    public virtual void SetActorInfo(AllyCharacterInfo stat)
    {
        if (stat == null)
            return;
        // AllyCharacterInfo supplies no level here, so level 1 is shown.
        SetActorInfo(stat.ElementId, stat.JobId, 1, stat.ClassId, stat.Name, stat.Grade);
    }

    public virtual void SetActorInfo(string attr, string job, int lv, string _class, string nickName, int grade)
    {
        SetAttributeBg(attr);
        if (m_lblJob != null)
            m_lblJob.text = UI_Utill.translateJob(job);
        if (m_AttributeSprite != null)
            UI_Utill.SetBgSprite(m_AttributeSprite, attr);
        SetJobIcon(job);

        if (m_lblSpecies != null)
            m_lblSpecies.text = UI_Utill.translateClass(_class);
        if (m_LevelLabel != null)
            m_LevelLabel.text = string.Format("Lv {0}", lv);
        // Unlike the other widgets, the nickname label is not null-checked and must be assigned.
        m_NickNameLabel.text = nickName;

        // Builds the sprite name from the grade, so grade 3 gives star_s03, and a grade of 10
        // would give star_s010.
        if (m_GradeStar != null)
            m_GradeStar.spriteName = string.Format("star_s0{0}", grade);

        if (m_GridStar != null)
        {
            // Shows the first grade children and hides the rest, so grade 2 with five stars shows
            // two. Reposition then lays out the grid again.
            for (var i = 0; i < m_GridStar.GetChildList().Count; i++)
            {
                if (i >= grade)
                    m_GridStar.GetChild(i).gameObject.SetActive(false);
                else
                    m_GridStar.GetChild(i).gameObject.SetActive(true);
            }
            m_GridStar.Reposition();
        }
    }

    protected virtual void SetJobIcon(string job)
    {
        if (m_sprJob != null)
            UI_Utill.SetJobIcon(m_sprJob, job);
    }
}
