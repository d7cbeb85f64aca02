/*
 * Switches which body the player controls. Each switch sets CurrentPlayer, raises
 * PlayerEvents.OnPlayerChanged, gives the body's EntityBase to the controller and points the
 * Cinemachine camera at it; ResetPlayer returns control to the initial body and calls Curar on it.
 */
using Unity.Cinemachine;
using UnityEngine;

public class PlayerManager : MonoBehaviour
{
    public static PlayerManager Instance { get; private set; }
    [SerializeField] private GameObject initialPlayer;
    [SerializeField] private PlayerController playerController;
    [SerializeField] private CinemachineCamera cmcamera;

    public GameObject CurrentPlayer { get; private set; }

    private void Awake()
    {
        // Each Awake overwrites Instance, so the most recently awoken manager wins.
        Instance = this;
    }

    public void SetPlayer(GameObject newPlayer)
    {
        CurrentPlayer = newPlayer;

        newPlayer.tag = "Player";

        // CurrentPlayer is already updated here, so listeners can read it.
        PlayerEvents.OnPlayerChanged?.Invoke(CurrentPlayer);

        playerController.ChangeBody(newPlayer.GetComponent<EntityBase>());

        cmcamera.Target.TrackingTarget = newPlayer.transform;
    }

    public void ResetPlayer(GameObject oldBody)
    {
        initialPlayer.SetActive(true);
        // The initial body reappears where the old body stood.
        initialPlayer.transform.position = oldBody.transform.position;

        CurrentPlayer = initialPlayer;

        PlayerEvents.OnPlayerChanged?.Invoke(CurrentPlayer);

        playerController.ChangeBody(initialPlayer.GetComponent<EntityBase>());

        cmcamera.Target.TrackingTarget = initialPlayer.transform;

        initialPlayer.GetComponent<Player>().Curar();
    }
}
