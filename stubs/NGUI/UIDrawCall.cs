// Stand-in for NGUI's UIDrawCall (one batch of a panel's drawing), written from the scripts' calls.
public class UIDrawCall
{
}
