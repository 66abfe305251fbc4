// Stands in for the Unity player, not its code: the objects of the game's first scene, which
// the player would load from the build, with the inspector values that point at this machine.
// The sound clips are art, so each is a blank placeholder named after its field.
using System.Reflection;
using UnityEngine;

namespace Player
{
    public static class FirstScene
    {
        public static obraNo_Site_Loader Create(string webServer, string cdnServer)
        {
            GameObject gameDirector = new GameObject("GAME_DIRECTOR");
            gameDirector.SetActive(false);
            GameDirector director = gameDirector.AddComponent<GameDirector>();
            director.web_server = webServer;
            director.cdn_server = cdnServer;
            gameDirector.AddComponent<Translations>();
            gameDirector.SetActive(true);

            GameObject portal = new GameObject("obraNo_Site_Loader");
            portal.SetActive(false);
            obraNo_Site_Loader site = portal.AddComponent<obraNo_Site_Loader>();
            foreach (FieldInfo clip in typeof(obraNo_Site_Loader).GetFields())
            {
                if (clip.FieldType == typeof(AudioClip))
                {
                    clip.SetValue(site, new AudioClip { name = clip.Name });
                }
            }
            portal.AddComponent<Purchaser>();
            portal.AddComponent<FbLoginScript>();
            portal.AddComponent<NativeShare>();
            portal.SetActive(true);
            return site;
        }
    }
}
