using System.Runtime.CompilerServices;
using UnityEngine;
using LanriMex;
using IxsaTia;
