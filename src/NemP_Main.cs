/*
 * Declares enums for touch phases, the ElvinixStates lifecycle and the A to Z ElvinixTypes.
 */
using UnityEngine;

public enum TouchType { None, Begin, End, Drag, Tap };
public enum ElvinixStates { Flying , Holding , Dragged, Tossed, Walking, Climbing, Collecting, Behaviour, Reseting, Despawning };

public enum ElvinixTypes { A, B, C, D, E, F, G, H, I, J, K, L, M, N, O, P, Q, R, S, T, U, V, W, X, Y, Z };
