using UnityEngine;

public class CityManager : MonoBehaviour
{
    public GameObject checkPoint;
    public GameObject finishPoint;
    // Use this for initialization
    void Start()
    {
    }

    // Update is called once per frame
    void Update()
    {

    }
}
