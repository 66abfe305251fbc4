// Stand-in for the Fabric Twitter Kit types that ITwitter.cs names, not their code: the types only.
namespace Fabric.Twitter
{
    public class TwitterSession { }

    public class Card { }
}
