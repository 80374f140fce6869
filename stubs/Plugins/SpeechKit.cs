// Stand-in for the Nuance SpeechKit Unity plugin (speech input) the scripts call. There is no
// speech recognition here: nothing is ever listening, so stop does nothing.
public static class SpeechKit
{
	public static void stop()
	{
	}
}
