/*
 * Animates one party member's results entry. It finds the member's pre-quest status in
 * QuestManager.SaveStatus by CHARID. It then animates the experience bars from the saved EXP to
 * the current EXP, with a level-up label and sound, and shows the EXP gained. It writes the new
 * level into the actor's status and shows a max label when the cap is reached. When no saved
 * status matches, it only draws the current bar without animation.
 */
using UnityEngine;
using System.Collections;

public class CharResultInfo : MonoBehaviour 
{
	public CharIcon				m_iconChar;
	public UIProgressBar        m_prgsCur;
	public UIProgressBar        m_prgsNext;
	public UILabel 				m_lblLvUp;
	public UILabel 				m_lblDesc;
	public UILabel              m_lblMax;
	CActor						m_actor;
	CStatus						m_savStatus;
	// Use this for initialization
	void Awake () 
	{
		m_lblLvUp.gameObject.SetActive(false);
	}	
	void OnDestroy()
	{
	}
	
	public IEnumerator setData(CActor actor){
		m_actor = actor;
		m_iconChar.SetActor(actor);		
		m_lblDesc.text = string.Empty;
		m_lblMax.gameObject.SetActive(false);
		m_savStatus = QuestManager.SaveStatus.Find((CStatus stat)=>{
			return stat.CHARID == actor.Status.CHARID;
		});
		if( m_savStatus != null)
		{
			int saveEXP = m_savStatus.EXP;
			int curlevel = LevelExpData.GetLvFromExp(saveEXP);			
			LevelExpInfo curLevelInfo = LevelExpData.GetData(curlevel);
			// With MinExp 100, Exp 200 and saveEXP 150, the bar starts at 0.5.
			float curValue = (float)(saveEXP - curLevelInfo.MinExp)/(float)(curLevelInfo.Exp-curLevelInfo.MinExp);
			
			m_prgsCur.value = curValue;
			m_prgsNext.value = curValue;
			int nextEXP = m_actor.Status.EXP;
			int nextLevel = LevelExpData.GetLvFromExp(nextEXP);			
			LevelExpInfo nextLevelInfo = LevelExpData.GetData(nextLevel);
			// If no level data is returned for the new level, the target stays at the start value,
			// so the bar does not move.
			float nextValue = curValue;
			if(nextLevelInfo!=null)
				nextValue = (float)(nextEXP - nextLevelInfo.MinExp)/(float)(nextLevelInfo.Exp-nextLevelInfo.MinExp);
			int lvGap = nextLevel - curlevel ;
			
			yield return new WaitForSeconds(0.3f);
			
			yield return StartCoroutine(UI_Utill.ShowProgressBar(this.gameObject,curValue,nextValue,lvGap,m_prgsCur,m_prgsNext,(gap)=>{
				m_lblLvUp.gameObject.SetActive(true);
				m_lblLvUp.text = LM.Tr("KEY_LevelUp") + "+" + gap ;
				UI_Tweener.TweenScale(m_lblLvUp.gameObject,0.6f,new Vector3(3,3,3),Vector3.one,null,UITweener.Method.EaseIn);
				AudioLive.PlayClip("UI_LvUp_Monster" , true );
			},()=>{
				// PlayerHeros.Level acts as the cap here: at or above it a full bar keeps its
				// value, and below it a full bar wraps to 0 for the next level.
				if(nextLevel >= PlayerHeros.Level){
					if(m_prgsCur.value == 1)
						m_prgsCur.value = 1;
					if(m_prgsNext.value == 1)
						m_prgsNext.value = 1 ;
				}else{
					if(m_prgsCur.value == 1)
						m_prgsCur.value = 0;
					if(m_prgsNext.value == 1)
						m_prgsNext.value = 0 ;
				}
			}));
			m_lblDesc.text = "EXP +" + (nextEXP - saveEXP);							
			// Stores the computed level on the actor, after the animation.
			m_actor.Status.LV = nextLevel ;
			// Max is shown when the level exceeds the cap, or equals it with no EXP gained and the
			// bar above 0.99.
			if(m_actor.Status.LV > PlayerHeros.Level || (m_actor.Status.LV == PlayerHeros.Level 
				&& nextEXP - saveEXP == 0 && m_prgsNext.value > 0.99f)){
				m_lblMax.gameObject.SetActive(true);
				UI_Tweener.TweenScale(m_lblMax.gameObject,0.6f,new Vector3(3,3,3),Vector3.one,null,UITweener.Method.EaseIn);
			}else{
				m_lblMax.gameObject.SetActive(false);
			}
		}else{
			int curlevel = LevelExpData.GetLvFromExp(actor.Status.EXP);
			LevelExpInfo curLevelInfo = LevelExpData.GetData(curlevel);
			float curValue = (float)(actor.Status.EXP - curLevelInfo.MinExp)/(float)(curLevelInfo.Exp-curLevelInfo.MinExp);
			
			m_prgsCur.value = curValue;
			m_prgsNext.value = curValue;
			m_lblMax.gameObject.SetActive(false);
		}
		// Refreshes the icon now that Status.LV may have changed.
		m_iconChar.SetActor(actor);		
	}
}
