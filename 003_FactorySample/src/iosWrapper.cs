/*
 * Keeps the most recently awakened instance in a static field.
 */
using UnityEngine;
 
public class iosWrapper : MonoBehaviour {
 
    public static iosWrapper instance;
 
    void Awake () {
        instance = this;
    }
 
    void Start () {
 
    }
}
