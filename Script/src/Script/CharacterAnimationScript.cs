/*
 * Previews clips copied from the Animation on m_AnimationPrefab onto this object, with one
 * EffectData per clip. Keys step through clips, replay the current one and change Time.timeScale,
 * and OnGUI shows help, speed and position. Playing an Open clip spawns its effect at a named
 * dummy transform at once; other cast types rely on On_EventKey. Start must fill the list before
 * any key is used.
 */
using UnityEngine;
using System.Collections.Generic;
using System.Text;


namespace Script
{
	public class CharacterAnimationScript : MonoBehaviour 
	{
		public GameObject m_AnimationPrefab = null;

		private Animation m_Animation = null;
		/// <summary>
		/// Position of m_CurrentData in m_EffectDatas; starts at 0, matching the first entry Start
		/// makes current.
		/// </summary>
		private int m_ClipIndex = 0;

		[HideInInspector]
		public EffectData m_CurrentData;

		private DummObjects m_Dummys = new DummObjects();

		[HideInInspector]
		public List<EffectData> m_EffectDatas = new List<EffectData>();

		void Start()
		{
			// Without a prefab or its Animation, Start leaves m_CurrentData null, so AnimationPlay
			// returns before touching the unset m_Animation.
			if(m_AnimationPrefab == null)
			{
				return;
			}

			Animation targetAnimation = m_AnimationPrefab.GetComponent<Animation>();

			if(targetAnimation == null)
			{
				return;
			}

			Animation animation = gameObject.GetComponent<Animation>();
			if(animation == null)
			{
				animation = gameObject.AddComponent<Animation>();
			}
		
			foreach(AnimationState state in targetAnimation)
			{
				animation.AddClip(state.clip, state.clip.name);

				EffectData effect = new EffectData();
				effect.m_AnimationName = state.clip.name;

				m_EffectDatas.Add(effect);

				if(m_CurrentData == null)
				{
					m_CurrentData = effect;
				}
			}

			m_Animation = animation;

			m_Dummys.FindDummysInObject(this.transform);
		}


		void Update()
		{
			if(Input.GetKeyDown(KeyCode.Return))
			{
				// Takes the next entry from the old index, then advances the index, so
				// m_CurrentData and m_ClipIndex keep pointing at the same entry.
				m_CurrentData = GetNextData(m_ClipIndex);
				m_ClipIndex = GetNextIndex(m_ClipIndex);

				AnimationPlay();
			}
			else if(Input.GetKeyDown(KeyCode.Space))
			{
				AnimationPlay();
			}
			else if(Input.GetKeyDown(KeyCode.Q))
			{
				// Compares in double; if subtracting 0.1 reaches zero or below, timeScale becomes
				// exactly 0 and never goes negative.
				if(Time.timeScale - 0.1 <= 0.0)
				   Time.timeScale = 0;
				else
					Time.timeScale -= 0.1f;
			}
			else if(Input.GetKeyDown(KeyCode.W))
			{
				Time.timeScale = 1f;
			}
			else if(Input.GetKeyDown(KeyCode.E))
			{
				Time.timeScale += 0.1f;
			}
		}

		int GetNextIndex(int currentIndex)
		{
			int count = m_EffectDatas.Count;

			// Wraps past the last entry, e.g. count 3: index 2 returns 0, index 1 returns 2.
			if(currentIndex + 1 >= count)
			{
				currentIndex = 0;
			}
			else
			{
				currentIndex++;
			}

			return currentIndex;
		}

		EffectData GetNextData(int currentIndex)
		{
			currentIndex = GetNextIndex(currentIndex);

			return m_EffectDatas [currentIndex];
		}

		void AnimationPlay()
		{
			if(m_CurrentData == null)
			{
				return;
			}

			// Open effects spawn as the clip starts, unattached, with forceDestroy true; other
			// cast types are left to On_EventKey.
			if(m_CurrentData.m_CastType == CastType.Open && m_CurrentData.m_EffectPrefab != null)
			{
				CreateEffect(m_CurrentData.m_EffectPrefab, m_CurrentData.m_DummyType.ToString(), false, false, true);
			}

			m_Animation.Play(m_CurrentData.m_AnimationName);
		}

		void OnGUI()
		{
			DrawHelp();

			GUILayout.TextArea("TimeScale : " + Time.timeScale.ToString());

			if(m_CurrentData != null)
			{
				// Shows a one-based position, e.g. index 0 of 4 clips reads [1/4].
				GUILayout.TextArea(string.Format("[{0}/{1}] {2}", m_ClipIndex + 1, m_EffectDatas.Count, m_CurrentData.m_AnimationName));
			}
		}

		void DrawHelp()
		{
			StringBuilder sb = new StringBuilder();

			sb.AppendLine("Enter : NextPlay");
			sb.AppendLine("Space : Replay");
			sb.AppendLine("Q  : Speed Down (- 0.1)");
			sb.AppendLine("W : Normal Speed ( = 1.0)");
			sb.AppendLine("E : Speed Up (+ 0.1)");

			GUILayout.Label(sb.ToString());
		}




		public void On_EventKey(string key)
		{
			A2X.Log(m_CurrentData.m_AnimationName + " : On_EventKey " + key);
			// Matches when the key contains the lowercased cast type name, e.g. Open gives open;
			// forceDestroy is false here, so no DelayDestroy is added.
			if(key.Contains(m_CurrentData.m_CastType.ToString().ToLower()) && m_CurrentData.m_EffectPrefab != null)
			{
				CreateEffect(m_CurrentData.m_EffectPrefab, m_CurrentData.m_DummyType.ToString(), false, false);
			}
		}

		public void On_EventKey_RUN(string key)
		{

		}

		void CreateEffect(EffectData data, bool forceDestroy = true)
		{
			// Forwards the entry's own rotation and attach flags, unlike the call sites above that
			// pass false for both.
			CreateEffect(data.m_EffectPrefab, 
			           data.m_DummyType.ToString(), 
			           data.m_IsRot, 
			           data.m_IsAttach,
			           forceDestroy);
		}

		void CreateEffect(GameObject effect, string dummyName, bool isRot = false, bool isAttach = false, bool forceDestroy = true )
		{
			Transform dummy = GetDummy(dummyName);

			if(dummy == null)
			{
				dummy = GetDummy(dummyName);
				if(dummy == null)
				{
					A2X.LogError("dummy is null(" + dummyName + ") :  " + this.name + "\n" + m_Dummys.ToString());
					return;
				}
			}

			// Both branches spawn at the dummy's position and rotation; isRot only decides whether
			// position is reassigned afterward.
			if(isRot)
			{
				GameObject go = GameObject.Instantiate(effect, dummy.position, dummy.rotation) as GameObject;
				if(go != null)
				{
					if(isAttach)
					{
						go.transform.parent = dummy;
					}

					if(forceDestroy)
					{
						DelayDestroy dd = go.AddComponent<DelayDestroy>();
						dd.delayTime = 5f;
					}
				}
			}
			else
			{
				GameObject go = GameObject.Instantiate(effect, dummy.position, dummy.rotation) as GameObject;
				if(go != null)
				{
					go.transform.position = dummy.position;

					if(isAttach)
					{
						go.transform.parent = dummy;
					}

					if(forceDestroy)
					{
						DelayDestroy dd = go.AddComponent<DelayDestroy>();
						dd.delayTime = 5f;
					}
				}
			}

			A2X.Log("EffectOn - " + effect.name + " on " + dummyName);
		}

		public Transform GetDummy(string dummyName)
		{

			// Lookup by name is delegated entirely to m_Dummys.
			return m_Dummys.GetDummy(dummyName);
		}
	}
}
