/*
 * Chat and driver orders run against a live race server from the Scene base and are checked both
 * in the view and in what sent records for a message type; commentary is checked on a view with no
 * server.
 */
using System.Linq;
using System.Net.Sockets;
using Network;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

public class ChatTests : Scene
{
    /// <summary>
    /// The newest chat line is the last child under the chat scroll, and its Text holds the shown
    /// line.
    /// </summary>
    static string lastLine(RaceView view)
    {
        Transform lines = view.ui.chat_scroll;
        return lines.GetChild(lines.childCount - 1).GetComponent<Text>().text;
    }

    [Fact]
    public void ChatGoesRoundTheServerAndManagersJoiningAndLeavingAreShown()
    {
        Server.RaceServer server = startRace();
        RaceView view = RaceView.joinedTo(server, 1001);
        // Waits for the second CONNECTION_INFO message before any chat is sent.
        Assert.True(PlayerLoop.RunUntil(() => sent(server, message.CONNECTION_INFO).Count == 2));

        // Accented text checks that non-ASCII characters survive the trip through the server.
        view.viewer.sendChat("Olá à todos");
        // A blank line sent right after; the single CHAT message checked below shows that it never
        // reaches the server.
        view.viewer.sendChat("   ");
        Assert.True(PlayerLoop.RunUntil(() => lastLine(view).EndsWith("Olá à todos")));
        // The line shown carries the sending manager's name as well as the text.
        Assert.Contains("Alice", lastLine(view));
        Assert.Single(sent(server, message.CHAT));

        TcpClient other = new TcpClient("127.0.0.1", server.port);
        // A raw TCP client joins as manager 1003 by writing one framed CONNECTION_INFO message
        // itself; its join and, after Close, its leave each appear as a chat line with that
        // manager's name.
        MessageStruct hello = NetworkMono.frame(message.CONNECTION_INFO, 1, 9, 5, 1003, "k1003", 0);
        other.GetStream().Write(hello.getBytes(), 0, hello.getLength());
        Assert.True(PlayerLoop.RunUntil(() => lastLine(view).EndsWith("joined")));
        Assert.Contains("Chen", lastLine(view));
        other.Close();
        Assert.True(PlayerLoop.RunUntil(() => lastLine(view).EndsWith("left")));
    }
}

public class CommentaryTests : Scene
{
    [Fact]
    public void ALineHoldsItsPlaceAgainstLowerPrioritiesAndDrsNewsStandsOut()
    {
        RaceView view = new RaceView();
        view.viewer.PreInit();
        Text line = view.ui.commentary.GetComponent<Text>();

        // The second argument decides: a line with 1 does not replace the one with 2 still
        // showing, while 3 below does, though the last argument of 5 matches the one that failed.
        view.viewer.addCommentary("Rain expected", 2, 30);
        view.viewer.addCommentary("Driver 12 sets a personal best", 1, 5);
        Assert.Equal("Rain expected", line.text);
        Assert.Equal(FontStyle.Normal, line.fontStyle);

        // The DRS line is the one that turns bold and takes this colour; the rain line stayed
        // normal.
        view.viewer.addCommentary("DRS enabled", 3, 5);
        Assert.Equal("DRS enabled", line.text);
        Assert.Equal(FontStyle.Bold, line.fontStyle);
        Assert.Equal((Color)new Color32(164, 206, 57, 255), line.color);
    }
}

public class DriverOrdersTests : Scene
{
    [Fact]
    public void BoostAndPitOrdersGoToTheServerAndItsAnswersReachTheCar()
    {
        Server.RaceServer server = startRace();
        RaceView view = RaceView.joinedTo(server, 1001);
        Assert.True(PlayerLoop.RunUntil(() => view.ui.strat1.carId == 11));
        Car car = view.viewer.track_object.m_track.getCar(11);
        // The relay is put on the first driver panel's object, which the wait above showed
        // handling car 11.
        DriverRelay relay = view.ui.driver1.gameObject.AddComponent<DriverRelay>();

        relay.boostButtonActive();
        Assert.True(PlayerLoop.RunUntil(() => car.kersActivated));
        MessageStruct boost = sent(server, message.KERS_ACTIVATE).Single();
        // The leading float is skipped; the car id and the on flag follow it.
        boost.getFloat();
        Assert.Equal(11, boost.getInt());
        Assert.True(boost.getBool());

        // The first pit order sets the car's flag at once and the strategy follows when the server
        // answers; the second order clears both in the same way.
        relay.sendPitIn();
        Assert.True(car.goToPits);
        Assert.True(PlayerLoop.RunUntil(() => car.getStrategy().isGoToPits()));
        relay.sendPitIn();
        Assert.False(car.goToPits);
        Assert.True(PlayerLoop.RunUntil(() => !car.getStrategy().isGoToPits()));

        // Calling in now sends exactly one PIT message carrying car 11.
        relay.pitInNow();
        Assert.True(PlayerLoop.RunUntil(() => sent(server, message.PIT).Count == 1));
        Assert.Equal(11, sent(server, message.PIT).Single().getInt());
    }
}
