/*
 * Holds a bad-word list and a bad-name list loaded from a JSON asset, and uses them to mask chat
 * text and test nicknames. Load fills the data; DirtyFilter and CheckChatSlang then mask words,
 * and CheckNickSlang flags names. All of them read the static ng_word_list, so they find no
 * matches until its lists are filled.
 */
using System.Collections.Generic;
using System.Text.RegularExpressions;
using UnityEngine;

public class SlangFilterData
{
	public List<string> NGName = new List<string>();
    public List<string> NGWord = new List<string>();
}

public class SlangFilter : MonoSingleton<SlangFilter>
{
	public static SlangFilterData 	ng_word_list = new SlangFilterData();
    
    /// <summary>
    /// Loaded means at least one NG word is present; the name list is not checked.
    /// </summary>
    public static bool isLoaded()
    {
        if ( ng_word_list.NGWord.Count > 0 )
            return true;
        else
            return false;
    }

	/// <summary>
	/// inAsset chooses between the resource bundle and a Resources folder asset. A missing asset or
	/// empty text returns quietly and leaves the lists as they were.
	/// </summary>
	public static void Load( bool inAsset )
	{
		string strJson = string.Empty;
        if (inAsset)
        {
            var asset = ResourceDB.GetResource<Object>("ngword_list", "character_npc");
            if (asset == null)
                return;

            strJson = asset.ToString();
        }
        else
        {
            TextAsset text_asset = Resources.Load("ngword_list") as TextAsset;
            if (text_asset == null)
                return;

            strJson = text_asset.text;
        }

        if ( string.IsNullOrEmpty(strJson) == true )
			return;

        // The parsed JSON is passed to FillObject for SlangFilter; the counts logged afterwards
        // read ng_word_list.
        fastJSON.JsonData jsonData = fastJSON.JSON.Parse(strJson);
        jsonData.FillObject<SlangFilter>();
        
        A2X.Log(" SlangFilter Load NGName : " + ng_word_list.NGName.Count);
        A2X.Log(" SlangFilter Load NGWord : " + ng_word_list.NGWord.Count);
	}

	public static string DirtyFilter( string content )
	{
		string word = string.Empty;
		string stars = string.Empty;

        string return_value = string.Empty;
		string copy_msg = string.Empty;

		string[] split = content.Split(' ');


        string converted_msg = string.Empty;
		// Matching runs on the text with spaces removed, so a word split by spaces still matches.
		converted_msg = content.Replace( " ", string.Empty );


		int length = 0;
		int prev_length = 1;
		for (int i = 0; i < ng_word_list.NGWord.Count; i++)
		{
			word = ng_word_list.NGWord[i];

			// stars is emptied only when the word occurs and is then built to the word's length.
			// Each occurrence therefore becomes an equal-length run of asterisks, and the stripped
			// text keeps its length.
			if (converted_msg.IndexOf(word) != -1)
			{
				stars = string.Empty;
			}

			for (int j = 0; j < word.Length; j++)
			    stars += "*";

			converted_msg = converted_msg.Replace(word, stars);
		}

		// Restores the spacing from the original tokens: each token's length of characters is
		// taken from the masked text at the running offset. For example, "ab cd" yields " ab cd",
		// with a leading space.
		for (int i = 0; i < split.Length; i++)
		{
			length = split[i].Length;
		   
			prev_length = return_value.Length;        

			return_value += converted_msg.Substring(prev_length, length);

            copy_msg += " " + converted_msg.Substring(prev_length, length);
		}

		return copy_msg;
	}

    /// <summary>
    /// 정규화
    /// </summary>
    public static string Normalize( string content )
    {
        // NFKC folds compatibility forms, e.g. full-width letters to ASCII. On an exception the
        // input is returned unchanged.
        System.Text.NormalizationForm form = System.Text.NormalizationForm.FormKC;

        try
        {
            content = content.Normalize(form);
        }
        catch
        {
            A2X.LogError("m_lblMsg.text.Normalize error!!");
            return content;
        }

        return content;
    }

	public static bool CheckNickSlang( string content )
	{
        // Case-insensitive substring test; the first matching name ends the scan.
        string lower_content = content.ToLower();

        bool isContain = false;

        for (int i = 0; i < ng_word_list.NGName.Count; ++i)
        {
            string lower_ng_name = ng_word_list.NGName[i].ToLower();

            if(lower_content.Contains(lower_ng_name))
            {
                isContain = true;
                break;
            }
        }        
 
        return isContain;
	}

    public static bool IsAlphaNumeric(string s)
    {
        // An empty string also matches, since the pattern allows zero characters.
        Regex r = new Regex("^[a-zA-Z0-9]*$");

        if (r.IsMatch(s)) return true;

        return false;
    }

	public static string CheckChatSlang( string chatMsg, string ch = "●" )
	{
		// While A2X.isLog() is true, the message is returned unmasked.
		if (A2X.isLog()) return chatMsg;
		
		string word = string.Empty;
		int idx = -1;
		
		string lower_case_msg = chatMsg.ToLower();
		
		for ( int i = 0; i < ng_word_list.NGWord.Count; ++i )
		{
			word = ng_word_list.NGWord[i].ToLower();
			
			// Only the first occurrence of each word is masked. The lowercased copy is never
			// updated, so its indices stay aligned only while ch is a single character; each
			// removed span is refilled with word.Length copies of ch.
			idx = lower_case_msg.IndexOf(word);
			
			if ( idx >= 0 )
			{
                chatMsg = chatMsg.Remove(idx, word.Length);

                for (int j = idx; j < idx + word.Length; j++)
                    chatMsg = chatMsg.Insert(idx, ch);
			}
		}
		
		return chatMsg;
	}
}
