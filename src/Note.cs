/*
 * Holds a note's title, multiline body, sprites and id, with no behavior.
 */
using System.Collections.Generic;
using UnityEngine;

public class Note : MonoBehaviour
{
    public string title;
    [Multiline]
    public string body;
    public List<Sprite> sprites;
    public int id;
}
