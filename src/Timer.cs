/*
 * Runs a countdown on the server and sends each second's value to every client's TMP text. When
 * both minutes and seconds reach zero, it stops the server.
 */
using System.Collections;
using Mirror;
using TMPro;
using UnityEngine;

public class Timer : NetworkBehaviour
{
    [SyncVar][SerializeField] private int _minutes;
    [SyncVar][SerializeField] private int _seconds = 15;
    
    private float _secondValue = 1f;

    private TMP_Text _timerText;
    
    /// <summary>
    /// The countdown only runs on the server; clients just receive RPC updates.
    /// </summary>
    public override void OnStartServer()
    {
        _timerText = GetComponent<TMP_Text>();
        RpcUpdateTimerText(_minutes, _seconds);
        StartCoroutine(StartTimer());
    }

    public IEnumerator StartTimer()
    {
        // The last value sent to clients is 0:1, because the loop ends before 0:0 is sent.
        while (_minutes > 0 || _seconds > 0)
        {
            RpcUpdateTimerText(_minutes, _seconds);

            _seconds = _seconds - 1;
            
            // For example, 1:0 becomes minutes 0 and seconds -1, and is then corrected to 0:59.
            if (_seconds < 0)
            {
                _minutes = _minutes - 1;
                
                if (_minutes > -1)
                {
                    _seconds = 59;
                }
            }
            
            yield return new WaitForSeconds(_secondValue);
        }

        NetworkManager.singleton.StopServer();
    }

    [ClientRpc]
    private void RpcUpdateTimerText(int minutes, int seconds)
    {
        // Clients never run OnStartServer, so the text component is looked up the first time an
        // RPC arrives.
        if (_timerText == null)
            _timerText = GetComponent<TMP_Text>();
        // Seconds are not padded with zeros, so five seconds past one minute shows as 1:5.
        _timerText.text = string.Format("{0}:{1}", minutes, seconds);
    }
}
