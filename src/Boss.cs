/*
 * A component whose Start and Update hooks are empty, so it adds no behaviour.
 */
using UnityEngine;

public class Boss : MonoBehaviour
{

    // Use this for initialization
    void Start()
    {

    }

    // Update is called once per frame
    void Update()
    {

    }
}
