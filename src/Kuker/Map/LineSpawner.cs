/*
 * At start, places numberOfLines copies of the line prefab evenly on an arc of the given angle and
 * radius around the world origin. Each copy is turned to face spawnPoint.
 */
using UnityEngine;

namespace Com.GarteTro.Kuker.Map 
{
public class LineSpawner : MonoBehaviour
{
    [SerializeField] private Transform spawnPoint;
    [SerializeField] private int numberOfLines;
    [SerializeField] private GameObject linePrefab;
    [SerializeField] private float radius = 20f;
    [SerializeField, Range(0,210)] private int angle = 180;

    // Start is called before the first frame update
    void Start()
    {
        // The slot width is negative and in radians: for 180 degrees and 4 lines each slot is -π/4
        // wide, and the half-slot shift centres the lines at -22.5, -67.5, -112.5 and -157.5
        // degrees.
        float angleWidth = -angle*Mathf.PI/180f / numberOfLines;
        float shiftAngle = angleWidth / 2;

        for (int i = 0; i < numberOfLines; i++)
        {
            Vector3 spawnPos = new Vector3(Mathf.Cos(angleWidth * i + shiftAngle) * radius, 0, Mathf.Sin(angleWidth * i + shiftAngle) * radius);
            Vector3 targetPos = spawnPoint.position - spawnPos;

            Instantiate(linePrefab, spawnPos, Quaternion.LookRotation(targetPos));
        }
    }

    // Update is called once per frame
    void Update()
    {
        
    }
}
}
