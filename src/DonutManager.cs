/*
 * Holds the menu of possible orders and the list of open orders; ClientSpawner and GameplayManager
 * read and change both lists directly, and the open list starts empty on Awake.
 */
using System.Collections.Generic;
using UnityEngine;

[System.Serializable]
public class Cupcake
{
    public GameObject cupcakeGameobject;
    public GameObject cupcakeUI;
    public GameObject characterWhoWanted;
}
public class DonutManager : MonoBehaviour
{
    public List<Cupcake> cupcakeList;
    public List<Cupcake> cupCakeWanted;
    void Awake()
    {
        cupCakeWanted = new List<Cupcake>();
    }

    // Update is called once per frame
    void Update()
    {
        
    }
}
