/*
 * Runs Program.Main as a whole session: a scripted list of commands is fed in as console input and
 * the printout is captured. The result popup is then checked for three stars and the time left.
 * Console input and the server are restored in finally.
 */
using System;
using System.IO;
using Xunit;

public class StartTests
{
    [Fact]
    public void AScriptedSessionClearsTheFirstLevel()
    {
        GameServer server = new GameServer();
        server.Start(0);
        TestGame.Reset();
        TextReader input = Console.In;
        Console.SetIn(new StringReader(string.Join("\n", "click OnClick_Login", "wait 0.2", "click OnClick_Login",
            "click OnClickLevel_Select 1", "click OnClick_SkipStory", "add Jump", "add Jump", "add Jump", "play", "wait 5", "show")));
        try
        {
            string output = TestGame.Capture(() => Program.Main(new[] { $"http://127.0.0.1:{server.Port}/" }));

            Assert.Contains("Music: TestBGM", output);
            Assert.Contains("[Canvas/Window_MainGame/Popup_Result/Star_on3]", output);
            Assert.Contains("Popup_Result/RemainTime: 00 : 02", output);
        }
        finally
        {
            Console.SetIn(input);
            server.Stop();
        }
    }
}
