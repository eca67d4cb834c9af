/*
 * Gives each subclass T a static Instance that finds the first scene object of type T and caches
 * it per T.
 */
using UnityEngine;
// Singleton
public class SMonoBehaviour<T> : MonoBehaviour where T : MonoBehaviour
{
    public static T Instance
    {
        get
        {
            if (instance == null)
            {
                instance = (T)FindObjectOfType(typeof(T));            
            }
            return instance;
        }
    }
 
    private static T instance;
}
