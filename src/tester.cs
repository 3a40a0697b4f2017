using UnityEngine;

public class tester : MonoBehaviour
{
    // Start is called before the first frame update
    void Start()
    {
        
    }

    // Update is called once per frame
    void Update()
    {
        // Logs 1 on the frame Return is pressed, nothing else.
        if(Input.GetKeyDown(KeyCode.Return))
        {
            Debug.Log(1);
        }
    }
}
