/*
 * Handles "/dbg <command>" lines passed on from OnSubmit_ChatInput. The command is the second
 * space-separated token; unknown commands and lines with only one token are ignored.
 */
using System.Collections.Generic;
using UnityEngine;




public partial class ChatDialog : MonoBehaviour
{
	void OnCheatKey(string msg)
	{
		string[] token = msg.Split(' ');

		if (token.Length >= 2)
		{
			if (token[1] == "cu")
			{
			}
			else if (token[1] == "gc")
			{
				// Unloads unused assets and runs garbage collection through the shared helper.
				UI_Utill.UnloadUnusedAssetsGC();
			}
			else if (token[1] == "allmonster")
			{
				Dictionary<string, object> body = new Dictionary<string, object>();
				// Posts an empty body to the named server endpoint and does not handle the
				// response.
				string URL = "/all_monster";
				ClientNet.webServer.PostRequest(URL, body, false, null);
			}
			else if (token[1] == "allmaterial")
			{
				Dictionary<string, object> body = new Dictionary<string, object>();
				string URL = "/all_material";
				ClientNet.webServer.PostRequest(URL, body, false, null);
			}
			else if (token[1] == "tmp")
			{
			}
			else if (token[1] == "atlas")
			{
				// Logs the atlas name and GameObject name of every UISprite under the GUI root;
				// sprites with no atlas are skipped.
				List<UISprite> sprites = UI_Utill.GetComponentsRecursively<UISprite>(NGUIScene.guiRoot);
				for (int i = 0; i < sprites.Count; ++i)
				{
					if (sprites[i].atlas != null)
					{
						A2X.Log(sprites[i].atlas.name + " : " + sprites[i].gameObject.name);
					}
				}
			}
		}
	}
}
