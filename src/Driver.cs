/// <summary>
/// The driver of one car: id, name, team, car, whether the local manager runs him, and his own
/// strategy, which the car shares.
/// </summary>
public class Driver
{
    private int id;
    private string name;
    private Team team;
    private Car car;
    private bool local;
    private Strategy strategy = new Strategy();

    public int getId()
    {
        return id;
    }

    public void setId(int id)
    {
        this.id = id;
    }

    public string getName()
    {
        return name;
    }

    public void setName(string name)
    {
        this.name = name;
    }

    public void setTeam(Team team)
    {
        this.team = team;
    }

    public void setCar(Car car)
    {
        this.car = car;
    }

    public void setLocal(bool local)
    {
        this.local = local;
    }

    public Strategy getStrategy()
    {
        return strategy;
    }
}
