using System;
using UnityEngine;

[Serializable]
public class WasteCategory
{

    public string name;
    /// <summary>
    /// getColor splits this string on ",".
    /// </summary>
    public string color;//est une liste de couleur, séparées par un ","


    public WasteCategory(string name, string color)
    {
        this.name = name;
        this.color = color;
    }

    public Color getColor()
    {
        return HelperDebug.getColor(color, ',');
    }

    public string toString()
    { //String qui affiche le nom et la couleur de la catégorie (pour les tests)
        return "nom : " + name + " - Couleur : " + color;
    }
}
