using UnityEngine;

/// <summary>
/// Invite links through Branch: a shared link carries the inviter's usn, and the install it brings
/// reads it back from Branch's first-referring data.
/// </summary>
public class BranchManager : MonoSingleton<BranchManager>
{
    public static void Init()
    {
        A2X.Log("BranchManager Init : " + instance.name);
    }

    /// <summary>
    /// The usn of whoever invited this install, or empty.
    /// </summary>
    public string GetInviterUSN()
    {
        BranchUniversalObject obj = Branch.getFirstReferringBranchUniversalObject();
        if (obj != null && obj.metadata != null && obj.metadata.ContainsKey("usn"))
            return obj.metadata["usn"];
        return string.Empty;
    }

    public void ShareLink(string message)
    {
        BranchUniversalObject obj = new BranchUniversalObject();
        obj.metadata.Add("usn", UserAccount.USN);
        Branch.shareLink(obj, new BranchLinkProperties(), message, (parameters, error) =>
        {
            if (error != null)
                A2X.LogWarning("Branch ShareLink Error : " + error);
        });
    }

    public void PrintInstallParam()
    {
        BranchUniversalObject obj = Branch.getFirstReferringBranchUniversalObject();
        if (obj == null || obj.metadata == null)
        {
            A2X.Log("Branch install param : none");
            return;
        }
        foreach (var pair in obj.metadata)
            A2X.Log("Branch install param : " + pair.Key + " = " + pair.Value);
    }
}
