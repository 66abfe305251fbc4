using Network;
using UnityEngine;
using Xunit;

public class TrackTests : Scene
{
    static Track load(byte[] file)
    {
        MessageStruct input = new MessageStruct(file);
        input.getInt();
        Track track = new Track();
        track.loadData(input);
        return track;
    }

    [Fact]
    public void ACarStandsOnTheRacingLineAtItsProgress()
    {
        Track track = load(Server.TrackMaker.file(Server.TrackMaker.make(5)));
        track.addTeam(new Team(1, 0xFF0000, 0, 51, 52, 1, 30, true, true, "Red", 3, 100));
        Car car = track.addCar(51, 7);
        car.setTeamId(1);
        car.setGridPosition(1);

        car.setRaceProgress(2.25);
        Point2D p = car.getPosition();
        Assert.Equal(250, p.getX(), 0);
        Assert.Equal(0, p.getY(), 0);
    }
}
