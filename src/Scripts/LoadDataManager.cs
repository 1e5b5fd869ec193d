/*
 * Initializes the decoration configuration singleton when this component awakes.
 */
using UnityEngine;

public class LoadDataManager : MonoBehaviour {

void Start () {
 } 

void Update () {
  
    }

    private void Awake()
    {
DecorationConfig.Instance.Init(); 

    }
}
