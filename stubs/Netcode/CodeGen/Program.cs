// Stand-in for the part of Unity Netcode's code generation that the scripts need (Netcode can't be had here).
// Netcode rewrites a compiled [ClientRpc] so that it runs only on the clients its ClientRpcParams name. This step
// does the same to the scripts' assembly: each [ClientRpc] method that takes ClientRpcParams gets, at its start,
//     if (!clientRpcParams.TargetsLocalClient) return;
// A method that already starts so is left as it is, so an assembly is never rewritten twice.
using System.IO;
using System.Linq;
using Mono.Cecil;
using Mono.Cecil.Cil;

public static class Program
{
    private const string CheckName = "get_TargetsLocalClient";

    /// <summary>
    /// Rewrites the assembly at args[0] in place, with its symbols.
    /// </summary>
    public static void Main(string[] args)
    {
        string assembly = args[0];
        ReaderParameters reading = new ReaderParameters
        {
            InMemory = true,
            ReadSymbols = true,
            SymbolStream = new MemoryStream(File.ReadAllBytes(Path.ChangeExtension(assembly, ".pdb")))
        };

        using (ModuleDefinition module = ModuleDefinition.ReadModule(assembly, reading))
        {
            int rewritten = module.GetTypes().SelectMany(type => type.Methods).Count(AddTargetCheck);
            if (rewritten > 0)
            {
                module.Write(assembly, new WriterParameters { WriteSymbols = true });
            }
        }
    }

    /// <summary>
    /// Puts the target check at the start of a [ClientRpc] method that takes ClientRpcParams and has none yet.
    /// </summary>
    private static bool AddTargetCheck(MethodDefinition method)
    {
        ParameterDefinition target = method.Parameters.FirstOrDefault(p => p.ParameterType.FullName == "Unity.Netcode.ClientRpcParams");
        if (target == null || !method.HasBody || !method.CustomAttributes.Any(a => a.AttributeType.FullName == "Unity.Netcode.ClientRpcAttribute"))
        {
            return false;
        }

        Instruction first = method.Body.Instructions[0];
        if (first.Next?.Operand is MethodReference called && called.Name == CheckName)
        {
            return false;
        }

        ILProcessor il = method.Body.GetILProcessor();
        MethodReference check = new MethodReference(CheckName, method.Module.TypeSystem.Boolean, target.ParameterType) { HasThis = true };
        il.InsertBefore(first, il.Create(OpCodes.Ldarga, target));
        il.InsertBefore(first, il.Create(OpCodes.Call, check));
        il.InsertBefore(first, il.Create(OpCodes.Brtrue, first));
        il.InsertBefore(first, il.Create(OpCodes.Ret));
        return true;
    }
}
