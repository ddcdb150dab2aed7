// Stand-in for the share plug-in (ShareBunch): it prints what it would share.
using System;

public class ShareBunch
{
	static ShareBunch instance = new ShareBunch();

	public static ShareBunch GetInstance()
	{
		return instance;
	}

	public void ShareAudio(string file)
	{
		Console.WriteLine("ShareBunch shares " + file);
	}
}
