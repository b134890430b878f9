/*
 * Declares three callback delegates: PlayerBuffer, string message, and no arguments.
 */
using UnityEngine;

using Prime31;

public delegate void command(PlayerBuffer control);
public delegate void delegateAND(string message);
public delegate void delegateExitView();
