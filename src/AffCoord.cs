using UnityEngine;

// script de debug pour afficher les objets d'une liste
public class AffCoord : MonoBehaviour
{
    public GameObject[] objs;


    /// <summary>
    /// Builds one line per object with its name and world position, followed by a separator line. A
    /// null entry in objs throws.
    /// </summary>
    public string toString(){
        string str = "";
        
        foreach(GameObject  g in objs){
            Vector3 pos = g.transform.position;
            str +="Nom : "+g.name+" | x : "+pos.x+" ; y : "+pos.y+" ; z : "+pos.z+"\n";
        }
        str+="-------------------------------------";
        return str;
    }
}
