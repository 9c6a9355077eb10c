// Stand-in for the AID ad SDK's dialog ad: prints what a person would see.
using UnityEngine;

public static class Aid
{
	public static void showDialog() { Engine.Print("ad dialog shown"); }
}
