/*
 * Animates a post-quest results screen. First it animates the account rank panel: its bars go from
 * the experience saved before the quest (QuestManager.SaveAccountEXP) to the current
 * PlayerHeros.EXP, and a repeating bar sound plays meanwhile. Then it fills a grid with one
 * CharResultInfo clone per non-null party member and runs each clone's own experience animation.
 * eShowCharExp drives all of this as a coroutine, and Test starts it from the inspector context
 * menu. Awake hides the template and the rank panel, so they appear only when the coroutine
 * reveals them.
 */
using UnityEngine;
using System.Collections.Generic;
using System.Collections;

public class CharResult : MonoBehaviour {
	public UIGrid			        m_gridChar;
	public CharResultInfo	        m_charInfoTemplate;
	public GameObject               m_rank;
	public UILabel                  m_lblAccountRank;	
	public UILabel                  m_lblAccountEXP;
	public UIProgressBar            m_prgsAccountCur;
	public UIProgressBar            m_prgsAccountNext;
	public GameObject               m_teamRoot;
	[HideInInspector]
	public int curlevel = 0;
	[HideInInspector]
	public int nextLevel = 0;

	[ContextMenu("Test")]
	virtual public void Test(){
		StartCoroutine(eShowCharExp());
	}
	// Use this for initialization
	void Awake () {
		m_charInfoTemplate.gameObject.SetActive(false);
		if(m_rank !=null){
			m_rank.gameObject.SetActive(false);
		}
		
	}
	void OnDestroy()
	{
	}
	public IEnumerator eShowCharExp () {
		if(m_rank!=null){
			int saveEXP = QuestManager.SaveAccountEXP;
			int nextEXP = PlayerHeros.EXP;
			curlevel = AccountLevelExpData.GetLvFromExp(saveEXP);
			AccountLevelExpInfo curLevelInfo = AccountLevelExpData.GetData(curlevel);
			// Fraction of the current level already filled: with MinExp 100, Exp 200 and saveEXP
			// 150, this gives (150-100)/(200-100) = 0.5.
			float curValue = (float)(saveEXP - curLevelInfo.MinExp)/(float)(curLevelInfo.Exp-curLevelInfo.MinExp);
			
			m_prgsAccountCur.value = curValue;
			m_prgsAccountNext.value = curValue;
			m_rank.gameObject.SetActive(true);
			UI_Tweener.TweenAlpha(m_rank.gameObject,0.4f,0,1,null,UITweener.Method.EaseIn);
			yield return new WaitForSeconds(0.4f);
			nextLevel = AccountLevelExpData.GetLvFromExp(nextEXP);			
			AccountLevelExpInfo nextLevelInfo = AccountLevelExpData.GetData(nextLevel);
			float nextValue = (float)(nextEXP - nextLevelInfo.MinExp)/(float)(nextLevelInfo.Exp-nextLevelInfo.MinExp);
			// Number of levels gained, handed to the bar animation: going from level 3 to level 5
			// gives 2.
			int lvGap = nextLevel - curlevel ;
			m_lblAccountRank.text = curlevel.ToString() ;

			// This sound loop never ends on its own and is stopped only by the second callback
			// below.
			Coroutine loop = StartCoroutine(UI_EXPbarLoop());
			
			m_lblAccountEXP.text = (PlayerHeros.EXP- nextLevelInfo.MinExp).ToString() + "/" + (nextLevelInfo.Exp-nextLevelInfo.MinExp);
			yield return StartCoroutine(UI_Utill.ShowProgressBar(this.gameObject,curValue,nextValue,lvGap,m_prgsAccountCur,m_prgsAccountNext,(gap)=>{
				// gap is the count of levels gained so far, so the rank label goes up from the
				// saved level.
				m_lblAccountRank.text = (curlevel+gap).ToString() ;
				UI_Tweener.TweenScale(m_lblAccountRank.gameObject,0.6f,new Vector3(3,3,3),Vector3.one,null,UITweener.Method.EaseIn);
				AudioLive.PlayClip("UI_LvUp_Monster" , true );				
			},()=>{
				// Below the maximum account level, a full bar is reset to 0 for the new level; at
				// the maximum it stays full.
				if (nextLevel != AccountLevelExpData.GetMaxLv()) {
					if (m_prgsAccountCur.value == 1)
					    m_prgsAccountCur.value = 0;
					if (m_prgsAccountNext.value == 1)
					    m_prgsAccountNext.value = 0;
				}
				StopCoroutine(loop);
			}));
		}
		if(PlayerHeros.partyGroup!=null){
			List<CActor> lstActor = new List<CActor>();
			for(int i=0;i<PlayerHeros.partyGroup.Members.Length;i++){
				CActor actor = PlayerHeros.partyGroup.Members[i] ;
				if(actor==null){
					continue;
				}
				lstActor.Add(actor);
				// Clones are created inactive and only shown one by one in the loop below.
				GameObject go = NGUITools.AddChild(m_gridChar.gameObject,m_charInfoTemplate.gameObject);
				go.gameObject.SetActive(false);
			}
			
			yield return null;
			m_gridChar.Reposition();				
			yield return new WaitForSeconds(0.8f);
			List<Transform> lst = m_gridChar.GetChildList();
			// Pairs the i-th grid child with the i-th collected actor.
			for(int i=0;i<lst.Count;i++){
				lst[i].gameObject.SetActive(true);
				CharResultInfo cInfo = lst[i].gameObject.GetComponent<CharResultInfo>();
				// Only the last entry is awaited, so every entry animates at once, each started a
				// frame apart, and this coroutine ends after the last one.
				if(i == lst.Count-1)
					yield return StartCoroutine(cInfo.setData(lstActor[i]));
				else
					StartCoroutine(cInfo.setData(lstActor[i]));
				yield return null;
			}
		}
	}

	public IEnumerator UI_EXPbarLoop()
	{
		while (true) {
			AudioLive.PlayFxMusic("UI_EXPbar", false);
			yield return new WaitForSeconds(0.1f);
		}
	}
}
