using UnityEngine;

public class NetworkMono : MonoBehaviour
{
    public enum ConnectionPhase
    {
        CONNECTED
    }

    public long pingLatency;
    public string update_timestamp = "";

    public void init() { }
    public void sendMessage(Network.message msg, params object[] args) { }
    public void requestRefresh() { }
    public void setConnectionPhase(ConnectionPhase phase) { }
    public void tryReconnect(int attempt, bool flag) { }
}
