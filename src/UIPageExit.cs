/*
 * Has no members of its own; all its behaviour comes from UIPageBase.
 */
using UnityEngine;
public class UIPageExit : UIPageBase
{
}
