using UnityEngine;

/// <summary>
/// Web view orientation. Specify a orientation for web view presentation and insets calculation.
/// </summary>
public enum UniWebViewOrientation
{
    /// <summary>
    /// The screen is portrait.
    /// </summary>
    Portrait,

    /// <summary>
    /// The screen is landscape.
    /// </summary>
    LandScape
}

/// <summary>
/// Specify an edge for webview transitions.
/// </summary>
public enum UniWebViewTransitionEdge
{
    /// <summary>
    /// None.
    /// </summary>
    None,

    /// <summary>
    /// The top.
    /// </summary>
    Top,

    /// <summary>
    /// The left.
    /// </summary>
    Left,

    /// <summary>
    /// The bottom.
    /// </summary>
    Bottom,

    /// <summary>
    /// The right.
    /// </summary>
    Right
}
