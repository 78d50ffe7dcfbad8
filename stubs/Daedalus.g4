// Stand-in: a Daedalus script grammar written from the rules and labels that the program calls.
// Keywords are case-insensitive; comments and whitespace are skipped.
grammar Daedalus;

daedalusFile: ((functionDef | constDef | varDecl | classDef | prototypeDef | instanceDef | instanceDecl) ';')* EOF;

functionDef: Func typeReference nameNode '(' parameterList? ')' statementBlock;
constDef: Const typeReference (constValueDef | constArrayDef) (',' (constValueDef | constArrayDef))*;
classDef: Class nameNode '{' (varDecl ';')* '}';
prototypeDef: Prototype nameNode '(' parentReference ')' statementBlock;
instanceDef: Instance nameNode '(' parentReference ')' statementBlock;
instanceDecl: Instance nameNode (',' nameNode)* '(' parentReference ')';
varDecl: Var typeReference (varValueDecl | varArrayDecl) (',' (varValueDecl | varArrayDecl))*;

constValueDef: nameNode '=' expressionBlock;
constArrayDef: nameNode '[' arraySize ']' '=' '{' expressionBlock (',' expressionBlock)* '}';
varValueDecl: nameNode;
varArrayDecl: nameNode '[' arraySize ']';

parameterList: parameterDecl (',' parameterDecl)*;
parameterDecl: Var typeReference nameNode ('[' arraySize ']')?;

statementBlock: '{' ((statement ';') | (ifBlockStatement ';'?))* '}';
statement: assignment | returnStatement | constDef | varDecl | expression;

ifBlockStatement: ifBlock elseIfBlock* elseBlock?;
ifBlock: If ifCondition statementBlock;
elseIfBlock: Else If ifCondition statementBlock;
elseBlock: Else statementBlock;
ifCondition: expressionBlock;
returnStatement: Return expressionBlock?;

assignment: complexReferenceLeftSide assigmentOperator expressionBlock;
complexReferenceLeftSide: complexReferenceNode ('.' complexReferenceNode)?;
complexReference: complexReferenceNode ('.' complexReferenceNode)?;
complexReferenceNode: nameNode ('[' arrayIndex ']')?;

funcCall: nameNode '(' (funcArgExpression (',' funcArgExpression)*)? ')';
funcArgExpression: expressionBlock;
expressionBlock: expression;

expression
    : '(' expression ')' #bracketExpression
    | unaryOperator expression #oneArgExpression
    | expression multOperator expression #multExpression
    | expression addOperator expression #addExpression
    | expression bitMoveOperator expression #bitMoveExpression
    | expression compOperator expression #compExpression
    | expression eqOperator expression #eqExpression
    | expression binAndOperator expression #binAndExpression
    | expression binOrOperator expression #binOrExpression
    | expression logAndOperator expression #logAndExpression
    | expression logOrOperator expression #logOrExpression
    | value #valExpression
    ;

value
    : IntegerLiteral #integerLiteralValue
    | FloatLiteral #floatLiteralValue
    | StringLiteral #stringLiteralValue
    | funcCall #funcCallValue
    | complexReference #complexReferenceValue
    ;

arrayIndex: IntegerLiteral | nameNode;
arraySize: IntegerLiteral | nameNode;
typeReference: Identifier | Void | Int | Float | String | Func | Instance;
parentReference: Identifier;
nameNode: Identifier;

assigmentOperator: '=' | '+=' | '-=' | '*=' | '/=';
unaryOperator: '+' | '-' | '!' | '~';
multOperator: '*' | '/' | '%';
addOperator: '+' | '-';
bitMoveOperator: '<<' | '>>';
compOperator: '<' | '>' | '<=' | '>=';
eqOperator: '==' | '!=';
binAndOperator: '&';
binOrOperator: '|';
logAndOperator: '&&';
logOrOperator: '||';

Const: C O N S T;
Var: V A R;
If: I F;
Else: E L S E;
Func: F U N C;
Return: R E T U R N;
Class: C L A S S;
Prototype: P R O T O T Y P E;
Instance: I N S T A N C E;
Void: V O I D;
Int: I N T;
Float: F L O A T;
String: S T R I N G;

Identifier: [a-zA-Z_\u00C0-\u00FF] [a-zA-Z0-9_@^\u00C0-\u00FF]*;
FloatLiteral: [0-9]+ '.' [0-9]* | '.' [0-9]+;
IntegerLiteral: [0-9]+;
StringLiteral: '"' ~'"'* '"';

Whitespace: [ \t\r\n\u00A0]+ -> skip;
LineComment: '//' ~[\r\n]* -> skip;
BlockComment: '/*' .*? '*/' -> skip;

fragment A: [aA]; fragment C: [cC]; fragment E: [eE]; fragment F: [fF]; fragment I: [iI];
fragment L: [lL]; fragment N: [nN]; fragment O: [oO]; fragment P: [pP]; fragment R: [rR];
fragment S: [sS]; fragment T: [tT]; fragment U: [uU]; fragment V: [vV]; fragment D: [dD];
fragment G: [gG]; fragment Y: [yY];
