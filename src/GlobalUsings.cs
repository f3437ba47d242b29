// Usings that several files of the first commit leave out (TribeAPI.cs, the V1 CardAPI.cs, Image.cs).
global using System;
global using System.Collections.Generic;
global using System.IO;
global using System.Linq;
global using System.Reflection;
global using UnityEngine;
