/*
 * Declares an empty singleton component; all of its behaviour comes from SingletonMono.
 */
using UnityEngine;
using UnityEngine.UI;

public class EditorDebug : SingletonMono<EditorDebug>
{
}
