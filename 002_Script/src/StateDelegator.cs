using System.Collections;

/// <summary>
/// An actor state: a coroutine the actor runs while in that state.
/// </summary>
public delegate IEnumerator StateDelegator();
