/*
 * Lets the player step a difficulty value between 1 and a settable maximum with a left and a right
 * button, and reports each change to a listener. Both button clicks route through SetDifficulty,
 * which clamps the value, greys out the button that has reached its end, refreshes the label and
 * then calls On_ModifiedValue. SetMaxDifficulty only stores the new bound, so it should be called
 * before SetDifficulty for the clamp and the button states to match it.
 */
using System;
using UnityEngine;


public class DungeonDifficultyUI : MonoBehaviour {

    #region var and prop
    public UIButton m_DifficultLeftButton;
    public UIButton m_DifficultRightButton;
    public UILabel m_DifficultLabel;

    /// <summary>
    /// Called at the end of every SetDifficulty call with the clamped value, even when the value
    /// did not change.
    /// </summary>
    public Action<int> On_ModifiedValue;

    /// <summary>
    /// Starts at 1 with a maximum of 5 until SetMaxDifficulty and SetDifficulty are called.
    /// </summary>
    private int m_Difficulty = 1;
    private int m_MaxDifficulty = 5;

    public int Difficulty
    {
        get { return m_Difficulty; }
    }
    #endregion

    #region unity function
    void Awake()
    {
        m_DifficultLeftButton.onClick.Add(new EventDelegate(OnBtnDifficultLeft));
        m_DifficultRightButton.onClick.Add(new EventDelegate(OnBtnDifficultRight));
    }
    #endregion

    #region callable function
    public void SetMaxDifficulty(int difficulty)
    {
        // The current value is not re-clamped here; the new bound applies from the next
        // SetDifficulty call.
        m_MaxDifficulty = difficulty;
    }
    #endregion

    #region inside function
    public void OnBtnDifficultLeft()
    {
        // The pre-decrement writes the field before SetDifficulty clamps it and writes it back, so
        // from 1 the value goes to 0 and is clamped back to 1.
        SetDifficulty(--m_Difficulty);
    }

    public void OnBtnDifficultRight()
    {
        // Likewise with a maximum of 5, a value of 5 goes to 6 here and SetDifficulty clamps it
        // back to 5.
        SetDifficulty(++m_Difficulty);
    }

    /// <summary>
    /// At a bound that side's button is disabled, and the other is enabled if a step that way is
    /// possible; e.g. with a max of 1, the value 1 disables both buttons.
    /// </summary>
    public void SetDifficulty(int difficulty)
    {
        if (difficulty <= 1)
        {
            difficulty = 1;
            SetEnableDifficultButton(m_DifficultLeftButton, false);
            SetEnableDifficultButton(m_DifficultRightButton, m_MaxDifficulty > 1);
        }
        else if (difficulty >= m_MaxDifficulty)
        {
            // For example, with a maximum of 5, a request for 7 becomes 5 and only the left button
            // stays active.
            difficulty = m_MaxDifficulty;
            SetEnableDifficultButton(m_DifficultRightButton, false);
            SetEnableDifficultButton(m_DifficultLeftButton, true);
        }
        else
        {
            SetEnableDifficultButton(m_DifficultLeftButton, true);
            SetEnableDifficultButton(m_DifficultRightButton, true);
        }

        // The label is set from the clamped value, so it never shows a number outside 1 to the
        // maximum.
        m_DifficultLabel.text = LocalizeManager.Translate("KEY_Difficulty", difficulty);
        m_Difficulty = difficulty;

        if (On_ModifiedValue != null)
            On_ModifiedValue(difficulty);
    }

    private void SetEnableDifficultButton(UIButton button, bool isEnable)
    {
        // Enabling and greying are applied only when the state actually changes, so repeated calls
        // with the same state do no work.
        if (button.enabled != isEnable)
        {
            button.enabled = isEnable;
            UI_Utill.SetGrayScale(button.gameObject, !isEnable);
        }
    }

    /// <summary>
    /// Turns both buttons on or off together; a later SetDifficulty call sets them again from the
    /// current value.
    /// </summary>
    public void SetEnable(bool isEnable)
    {
        SetEnableDifficultButton(m_DifficultLeftButton, isEnable);
        SetEnableDifficultButton(m_DifficultRightButton, isEnable);
    }
    #endregion
}
