/*
 * An empty singleton that adds no members of its own.
 */
using UnityEngine;
using UnityEngine.UI;
using PriveLio;

public class AdMediumRectangle : SingletonMonoBehaviour<AdMediumRectangle>
{
}
