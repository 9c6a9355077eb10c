// Stand-in for the nend ad SDK's icon ad: prints what a person would see.
using UnityEngine;

public class NendAdIcon
{
	public static readonly NendAdIcon Instance = new NendAdIcon();

	public void Show() { Engine.Print("ad icon shown"); }

	public void Hide() { Engine.Print("ad icon hidden"); }
}
