using UnityEngine;

using P31.MSSerializableData;
using P31.Network.WebNetwork;

/// <summary>
/// Callback signatures; command receives the PlayerBuffer it acts on.
/// </summary>
public delegate void command(PlayerBuffer control);
public delegate void delegateAND(string message);
public delegate void delegateExitView();
