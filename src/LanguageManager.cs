/*
 * Defines a delegate signature for handlers that take a single LanguageManager instance as their
 * argument.
 */
using UnityEngine;

public delegate void ChangeLanguageEventHandler(LanguageManager thisLanguage);
