/*
 * A UnityUISingleton for tasks; its Start and Update do nothing.
 */
using UnityEngine;

public class TaskManager : UnityUISingleton<TaskManager>
{
    void Start()
    {

    }

    void Update()
    {

    }
}
