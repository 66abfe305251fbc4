/*
 * Holds a manager's id, name, optional team and team colour, plus a connection count that callers
 * raise or lower by one. The chat name is the plain name and the chat colour is the team colour.
 * With the two-argument constructor, team stays null and hasTeam is false until setTeam gives a
 * non-null team.
 */
using UnityEngine;

public class Manager
{

    public int id;
    public string name;
    public Team team;
    public Color teamColor;

    public int connectCount = 0;

    public Manager(int id, string name)
    {
        this.id = id;
        this.name = name;
    }

    public Manager(int id, string name, Team team, Color teamColor)
    {
        this.id = id;
        this.name = name;
        this.team = team;
        this.teamColor = teamColor;
    }

    public void setTeam(Team team)
    {
        this.team = team;
    }

    public bool hasTeam()
    {
        return team != null;
    }

    public Team getTeam()
    {
        return team;
    }

    public int getId()
    {
        return id;
    }

    public string getChatName()
    {
        return name;
    }

    public Color getChatNameColor()
    {
        return teamColor;
    }

    public int getConnectCount()
    {
        return connectCount;
    }

    public void incrementConnectCount()
    {
        connectCount++;
    }

    public void decrementConnectCount()
    {
        connectCount--;
    }
}
