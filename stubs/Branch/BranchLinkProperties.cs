// Stand-in for the Branch SDK's BranchLinkProperties (the settings of a deep link), written from the scripts' calls.
public class BranchLinkProperties
{
}
