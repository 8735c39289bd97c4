// Part of the stand-in for the Unity player: what a new process of the game starts from. The engine forgets every
// object, and the static fields of the game and of the platform stand-ins go back to their initial values, so that
// one process (the tests) can start the game several times as separate runs.
using System;
using System.Reflection;
using System.Reflection.Emit;
using Steamworks;
using UnityEngine;

namespace Player {
    static class FreshStart {
        static readonly Assembly[] assemblies = {
            typeof(Saver).Assembly, typeof(SteamAPI).Assembly, typeof(GooglePlayGames.PlayGamesPlatform).Assembly
        };

        public static void Reset() {
            if (InteropHelp.IsSteamAvailableAndInitialized()) SteamAPI.Shutdown();
            Engine.Reset();
            foreach (Assembly assembly in assemblies) {
                foreach (Type type in assembly.GetTypes()) {
                    if (type.IsGenericTypeDefinition || type.IsEnum || type.IsInterface) continue;
                    foreach (FieldInfo field in type.GetFields(BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly)) {
                        // readonly ones hold constants and keep them; their type initializer sets them the same again
                        if (field.IsLiteral || field.IsInitOnly) continue;
                        field.SetValue(null, field.FieldType.IsValueType ? Activator.CreateInstance(field.FieldType) : null);
                    }
                }
                foreach (Type type in assembly.GetTypes()) {
                    if (!type.IsGenericTypeDefinition && type.TypeInitializer != null) RunTypeInitializer(type);
                }
            }
        }

        /// <summary>Runs the type's static initializer again (reflection alone runs it only once a process).</summary>
        static void RunTypeInitializer(Type type) {
            DynamicMethod method = new DynamicMethod("Initialize" + type.Name, null, Type.EmptyTypes, type, true);
            ILGenerator il = method.GetILGenerator();
            il.Emit(OpCodes.Call, type.TypeInitializer);
            il.Emit(OpCodes.Ret);
            ((Action)method.CreateDelegate(typeof(Action)))();
        }
    }
}
