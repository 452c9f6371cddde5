/*
 * Keeps a pool of 20 floating texts made in Start, and each ShowFloatingText call hands the
 * request to the first inactive one. When all 20 are active, the request is dropped, because the
 * pool never grows.
 */
using System.Collections.Generic;
using UnityEngine;

public class FloatingTextManager : MonoBehaviour
{
    public static  FloatingTextManager Instance;
    public FloatingTextScript FloatingTextPrefab;
    
    private List<FloatingTextScript> FloatingTextPool = new List<FloatingTextScript>();
    
    private void Start()
    {
        Instance = this;
        
        // Add 20 FloatingText to the pool
        for (int i = 0; i < 20; i++)
        {
            FloatingTextPool.Add(Instantiate(FloatingTextPrefab,transform));
            FloatingTextPool[i].gameObject.SetActive(false);
        }
    }
    
    public void ShowFloatingText(Vector3 TextPos,string FloatingText, Transform parent = null, int DefaultSortingLayer = -1, int DefaultSortingOrder = -1)
    {
        for (int i = 0; i < FloatingTextPool.Count; i++)
        {
            if (!FloatingTextPool[i].gameObject.activeInHierarchy)
            {
                FloatingTextPool[i].ShowMessage(TextPos,FloatingText,DefaultSortingLayer,DefaultSortingOrder);
                // Reparenting keeps the world position set by ShowMessage; a null parent moves the
                // text to the scene root, where it stays and can still be reused.
                FloatingTextPool[i].transform.SetParent(parent);
                break;
            }
        }
        
    }
}
