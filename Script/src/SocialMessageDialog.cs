using UnityEngine;
using Dalsanex.Net.Constants;

/// <summary>
/// 쪽지기능 화면 관리 클래스
/// </summary>
public class SocialMessageDialog : MonoBehaviour
{
}
